using SetupWPF.Base.LoC;

namespace SetupWPF.Engine
{
	/// <summary>
	/// Установка и апдейт через эту engine (через bootstrapper)
	/// </summary>
	public class BootstrapperEng
    {
		public BootstrapperEngine Bootstrapper { get; private set; }

		public void Init(BootstrapperEngine bootstrapper)
		{
			Bootstrapper = bootstrapper;
		}
	}
}
