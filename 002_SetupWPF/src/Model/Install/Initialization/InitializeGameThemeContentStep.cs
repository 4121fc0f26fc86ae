using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Model.Commands;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Games;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Steps;
using System;
using System.Linq;

namespace SetupWPF.Model.Install.Initialization
{
    /// <summary>
    /// Loads the installer themes of the current version and language and hands them to GameThemeManager.
    /// On failure OnError is raised with the error text as sender.
    /// </summary>
    public class InitializeGameThemeContentStep : IProcessStep
    {
        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                Scene scene = null;
                string error = null;

                new GetInstallerThemesContentCmd()
                    .OnResult(result => scene = result)
                    .OnError(message => error = message)
                    .Execute();

                if (error != null)
                {
                    Logger.LogError($"[InitializeGameThemeContentStep] {error}");
                    OnError?.Invoke(error, EventArgs.Empty);
                    return;
                }

                var themes = (scene?.Children ?? new Child[0])
                    .Where(x => x?.Widgets != null)
                    .SelectMany(x => x.Widgets)
                    .Select(x => x?.Model?.Repeaters?.InstallerThemes)
                    .Where(x => x != null)
                    .SelectMany(x => x)
                    .Where(x => x != null)
                    .ToList();

                if (themes.Count == 0)
                {
                    error = "Installer themes not found in the response";
                    Logger.LogError($"[InitializeGameThemeContentStep] {error}");
                    OnError?.Invoke(error, EventArgs.Empty);
                    return;
                }

                Logger.Log($"{GetType().Name}: {themes.Count} installer themes");
                GameThemeManager.Initialize(themes);
            }
            catch (Exception ex)
            {
                OnError?.Invoke(ex.Message, EventArgs.Empty);
                Logger.LogError($"[InitializeGameThemeContentStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
