using Microsoft.Win32;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Base.Managers;
using SetupWPF.Model.ErrorHandle;
using SetupWPF.Model.Payloads;
using SetupWPF.Model.Steps;
using SetupWPF.Properties;
using System;
using System.IO;

namespace SetupWPF.Model.Install.Initialization
{
    /// <summary>
    /// Fills Payload: from the payload file the setup carries (Burn unpacks it beside this assembly) or that lies beside
    /// the launched setup, else from the payload the last install saved in the registry. A payload from the setup marks
    /// the first launch with the current ad (its hash is kept by DeviceManager).
    /// </summary>
    public class InitializePayloadStep : IProcessStep
    {
        public event EventHandler Start, Finish, OnError;
        public event Action<double> OnProgress;

        public void Execute()
        {
            Start?.Invoke(this, EventArgs.Empty);

            try
            {
                var rawPayload = ReadSetupPayload();
                var isSetupPayload = !string.IsNullOrEmpty(rawPayload);

                if (!isSetupPayload)
                {
                    rawPayload = ReadRegistryPayload();
                }

                Payload.Load(rawPayload);
                Logger.Log($"{GetType().Name}: payload {(Payload.Data == null ? "none" : isSetupPayload ? "from setup" : "from registry")}");

                if (isSetupPayload && Payload.Data != null)
                {
                    var deviceManager = App.Get<DeviceManager>();
                    Payload.FirstUniqueLaunchWithCurrentAd = !deviceManager.HasAdHashMatch(rawPayload);

                    if (Payload.FirstUniqueLaunchWithCurrentAd)
                    {
                        deviceManager.SetAdHash(rawPayload);
                    }
                }
            }
            catch (Exception ex)
            {
                OnError?.Invoke(this, EventArgs.Empty);
                Logger.LogError($"[InitializePayloadStep - Execute] {ex}");
                App.Get<ErrorTracker>().Track(ex.AsError());
            }
            finally
            {
                Finish?.Invoke(this, EventArgs.Empty);
            }
        }

        private static string ReadSetupPayload()
        {
            var assemblyFolder = Path.GetDirectoryName(typeof(InitializePayloadStep).Assembly.Location);
            var payload = ReadFile(assemblyFolder);
            if (payload != null)
            {
                return payload;
            }

            var setupPath = App.Get<CommandLineArgs>().GetSelfPathFromArgsLine()?.Trim('"');
            return string.IsNullOrEmpty(setupPath) ? null : ReadFile(Path.GetDirectoryName(setupPath));
        }

        private static string ReadFile(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return null;
            }

            var path = Path.Combine(folder, Resources.SetupInfoFileName);
            return File.Exists(path) ? File.ReadAllText(path) : null;
        }

        private static string ReadRegistryPayload()
        {
            using (var installRegKey = Registry.Users.OpenSubKey(Resources.RegistryUsersDefaultKey))
            {
                return installRegKey?.GetValue(Resources.RegistryPayloadKey) as string;
            }
        }
    }
}
