/*
 * Shows the install-folder confirmation screen: the constructor resolves the destination path,
 * tries to make its parent folder writable, checks free space and write access, and fills
 * localized texts for the view. Every displayed value is computed once in the constructor, so the
 * screen does not refresh if the drive or permissions change while it is shown. The three commands
 * hand the shared PageContext to the navigation manager. Continuing sends analytics and log events
 * first, then picks the next step.
 */
using SetupWPF.Analytics;
using SetupWPF.Base.Bindable;
using SetupWPF.Base.Command;
using SetupWPF.Base.Extensions;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model;
using SetupWPF.Model.Games;
using SetupWPF.Model.GoogleAnalitics;
using SetupWPF.Model.Localization;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.SystemInfo;
using SetupWPF.Navigation;
using System;
using System.IO;
using System.Windows;

namespace SetupWPF.ViewModel
{
	public class GameThemeInstallStepViewModel : BindableBase
	{
		public string AvailableText
		{
			get { return _availableText; }
			set { SetProperty(ref _availableText, value); }
		}

		public string DirectoryChange
		{
			get { return _directoryChange; }
			set { SetProperty(ref _directoryChange, value); }
		}

		public string InstallDirectoryValue
		{
			get { return _installDirectoryValue; }
			set { SetProperty(ref _installDirectoryValue, value); }
		}

		public string InstallDirectoryShortValue
		{
			get { return _installDirectoryShortValue; }
			set { SetProperty(ref _installDirectoryShortValue, value); }
		}

		public bool IsInstallationAllowed
		{
			get { return _isInstallationAllowed; }
			set { SetProperty(ref _isInstallationAllowed, value); }
		}

		public bool SyncMobile
		{
			get { return _syncMobile; }
			set { SetProperty(ref _syncMobile, value); }
		}

		public string NextStepLbl
		{
			get { return _nextStepLbl; }
			set { SetProperty(ref _nextStepLbl, value); }
		}

		public string Path
		{
			get { return _path; }
			set { SetProperty(ref _path, value); }
		}

		public string RequiredDiskSpaceAmount
		{
			get { return _requiredDiskSpaceAmount; }
			set { SetProperty(ref _requiredDiskSpaceAmount, value); }
		}

		public string RequiredText
		{
			get { return _requiredText; }
			set { SetProperty(ref _requiredText, value); }
		}

		public string TitleText
		{
			get { return _titleText; }
			set { SetProperty(ref _titleText, value); }
		}

		public string WarningText
		{
			get { return _warningText; }
			set { SetProperty(ref _warningText, value); }
		}

		public bool IsLocationChanged
		{
			get { return _isLocationChanged; }
			set { SetProperty(ref _isLocationChanged, value); }
		}

		public string OptionsText
		{
			get { return _optionsText; }
			set { SetProperty(ref _optionsText, value); }
		}

		public string AlreadyMobileText
		{
			get { return _alreadyMobileText; }
			set { SetProperty(ref _alreadyMobileText, value); }
		}

		public Command OnInstallClick { get; }
		public Command OnInstallDirectoryChangeClick { get; }
		public Command OnAlreadyMobilePlayerClick { get; }

		/// <summary>
		/// Shared with every step this screen navigates to, so choices made earlier (destination,
		/// location change, download state) travel with it.
		/// </summary>
		protected readonly PageContext _context;
		private string _availableText;
		private string _directoryChange;
		private string _installDirectoryValue;
		private string _installDirectoryShortValue;
		private bool _isInstallationAllowed;
		private bool _syncMobile;
		private string _nextStepLbl;
		private string _path;
		private string _requiredDiskSpaceAmount;
		private string _requiredText;
		private string _titleText;
		private string _warningText;
		private bool _isLocationChanged;
		private string _optionsText;
		private string _alreadyMobileText;

		public GameThemeInstallStepViewModel(PageContext context)
		{
			_context = context;
			IsLocationChanged = _context.IsLocationChanged;
			
			// DirectoryInfo turns a relative or mixed-separator destination into the absolute
			// FullName used for every check and label below.
			DirectoryInfo dirInfo = new DirectoryInfo(context.ProcessDto.Destination.Path);
			
			var installDirectory = dirInfo.FullName;
			var theme = GameThemeManager.Current;
			var systemVolumesManager = App.Get<SystemVolumesManager>();
			var fsaccess = App.Get<FileSystemAccessManager>();
			string root = GetRoot();
			
			// A drive root such as C:\ has no parent, so the directory itself is used instead.
			string parentDir = dirInfo.Parent?.FullName ?? installDirectory;
			
			// Write access on the parent is granted before the write check on the install
			// directory, so that check can see the new rights. The root folder from GetRoot is
			// skipped.
			if (root != parentDir && !fsaccess.HasWritePermissionOnDir(parentDir))
			{
				fsaccess.GrantAcl(parentDir);
			}
			
			var diskSpaceOk = systemVolumesManager.HasAvailableSpace(installDirectory);
			var diskWritePermissionOk = fsaccess.HasWritePermissionOnDir(installDirectory);
			
			var availableDiskSpace = systemVolumesManager.GetAvailableDriveSpace(installDirectory);
			
			// The install stays blocked unless both checks pass; either failure alone disables it.
			IsInstallationAllowed = diskSpaceOk && diskWritePermissionOk;
			InstallDirectoryValue = installDirectory;
			InstallDirectoryShortValue = CutString(installDirectory);
			Path = theme?.Images.Image.Href.NormilizeUriProtocol();
			DirectoryChange = Localizer.Localize(LocalizationKeys.change);
			RequiredDiskSpaceAmount = AppSettings.RequiredDiskSpaceAmountGb;
			// Free space is formatted with one decimal, e.g. 12.345 becomes "12.3", and wrapped in
			// parentheses.
			AvailableText = $"({Localizer.Localize(LocalizationKeys.discSpaceAvailable, availableDiskSpace.ToString("0.0"))})";
			// Only the text "true" in any letter case turns mobile sync on; any other value leaves
			// it off.
			SyncMobile = theme?.TemplateOptions.SyncMobile.ToLower() == "true";
			NextStepLbl = theme != null ? theme.Strings.ActionButtonName : Localizer.Localize(LocalizationKeys.continue_key);
			// A space shortage takes priority over a permission problem; when space is sufficient,
			// the permission message is chosen even if write access is fine.
			WarningText = !diskSpaceOk
				? Localizer.Localize(LocalizationKeys.not_enough_disk_space, AppSettings.RequiredDiskSpaceAmountMb.ToString())
				: Localizer.Localize(LocalizationKeys.permissions_denied);
			// Small requirements are shown in megabytes and larger ones in gigabytes: 1024 MB uses
			// the MB text, while 1025 MB uses the GB setting.
			RequiredText = AppSettings.RequiredDiskSpaceAmountMb <= 1024
				? string.Format(Localizer.Localize(LocalizationKeys.discSpaceRequiredMb), AppSettings.RequiredDiskSpaceAmountMb)
				: string.Format(Localizer.Localize(LocalizationKeys.discSpaceRequired), AppSettings.RequiredDiskSpaceAmountGb);
			OptionsText = Localizer.Localize(LocalizationKeys.advanced_options);
			AlreadyMobileText = Localizer.Localize(LocalizationKeys.already_mobile_text);

			OnInstallClick = new Command(InstallClick);
			OnInstallDirectoryChangeClick = new Command(InstallDirectoryChangeClick);
			OnAlreadyMobilePlayerClick = new Command(AlreadyMobilePlayer);
		}
		
		/// <summary>
		/// Returns the local application data folder, or Program Files when the OS version text
		/// contains "7" and the system is 32-bit.
		/// </summary>
		private string GetRoot()
		{
			var root = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
			if (App.Get<OsInfo>().Version.Contains("7") && !Environment.Is64BitOperatingSystem)
			{
				root = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
			}

			return root;
		}
		
		/// <summary>
		/// Analytics and logs are sent before navigating. A video on install takes priority;
		/// otherwise the step depends on whether downloading has finished.
		/// </summary>
		public void InstallClick()
		{
			SendGAEvents();
			LogInstallationContinued();
			if (Payload.PlayVideoOnInstall)
				App.Get<NavigationManager>().Show(Step.GameThemeVideoProgress, _context);
			else if (_context.DownloadFilesStep.IsDone)
				App.Get<NavigationManager>().Show(Step.GameThemeInprogress, _context);
			else
				App.Get<NavigationManager>().Show(Step.GameThemeIntro, _context);
		}

		/// <summary>
		/// Sends the install-continue event to both the installer log API and the collector, with
		/// no extra data for the collector.
		/// </summary>
		private static void LogInstallationContinued()
		{
			App.Get<InstallerLogsApi>().Send(InstallerLogDto.CreateDefault().With(x => x.Type = LogType.InstallContinue));
			App.Get<CollectorApi>().Send(EventName.InstallContinue, null);
		}

		public void InstallDirectoryChangeClick()
		{
			App.Get<NavigationManager>().Show(Step.SelectInstallFolder, _context);
		}

		public void AlreadyMobilePlayer()
		{
			App.Get<NavigationManager>().Show(Step.AlreadyMobilePlayer, _context);
		}

		/// <summary>
		/// Shortens text for display by keeping the first size characters and adding "...": a
		/// 40-character path becomes 28 characters plus "...", which is 31 in total. Strings of 28
		/// characters or fewer are returned unchanged.
		/// </summary>
		private static String CutString(string str, int size = 28)
		{
			return str.Length > size ? str.Substring(0, size) + "..." : str;
		}

		/// <summary>
		/// Reads the flag from the context rather than the bound property, so the location-changed
		/// event is sent before the continue event only when the context says so.
		/// </summary>
		private void SendGAEvents()
		{
			if (_context.IsLocationChanged)
				new GAEvent().WithCategory("Installation process").WithAction(GAEvents.Action.Installer)
					.WithLabel(GAEvents.Label.LocationChanged).Send();

			new GAEvent().WithCategory("Installation process").WithAction(GAEvents.Action.Installer)
				.WithLabel(GAEvents.Label.Continiue).Send();
		}
	}
}
