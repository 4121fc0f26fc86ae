/*
 * Maps each AppLaunchType to a factory that assembles the matching launch strategy. It wires a
 * ProcessDtoBuilder with destination-directory objects and the validators taken from App.Get.
 * CreateBy logs the requested type, looks up its factory and invokes it, so a strategy and its
 * dependencies are created only on request.
 */
using System;
using System.Collections.Generic;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Logging;
using SetupWPF.Engine;
using SetupWPF.Model.Builders;
using SetupWPF.Model.Install.Steps;
using SetupWPF.Model.Steps;
using SetupWPF.Model.Strategy.Impl;
using SetupWPF.Model.Validation;

namespace SetupWPF.Model.Strategy
{
    public class LaunchStrategyBuilder
    {
        /// <summary>
        /// Values are factories rather than instances, so each CreateBy call builds a new strategy.
        /// Any launch type not listed here has no strategy.
        /// </summary>
        private readonly Dictionary<AppLaunchType, Func<IAppLaunchStrategy>> _strategies =
            new Dictionary<AppLaunchType, Func<IAppLaunchStrategy>>
            {
                { AppLaunchType.Install, GetInstallStrategy },
                { AppLaunchType.UninstallQuiet, () => new UninstallQuietStrategy() },
                { AppLaunchType.Remove, GetUninstallStrategy },
                { AppLaunchType.InstallSilent, GetInstallSilentStrategy },
                { AppLaunchType.BackgroundUpdate, GetBackgroundUpdateStrategy },
            };

        
        public IAppLaunchStrategy CreateBy(AppLaunchType launchType)
        {
            Logger.Log($"Strategy: {launchType}");

            // Returns null for an unmapped launch type, so callers must handle a null strategy.
            return _strategies.TryGetValue(launchType, out var factory) ? factory() : null;
        }

        private static IAppLaunchStrategy GetBackgroundUpdateStrategy()
        {
            try
            {
                var processDtoBuilder =
                    new ProcessDtoBuilder(new PreviousDestinationDirectory(), new PreviousDestinationDirectory(), new TempDestinationDirectory());
                var internetConnectionValidator = App.Get<InternetConnectionValidator>();
                return new BackgroundUpdateStrategy(
                    processDtoBuilder,
                    internetConnectionValidator);
            }
            catch (Exception ex)
            {
                // The error is logged with its full text, then rethrown with a bare throw so the
                // original stack trace reaches the caller.
                Logger.LogError($"[GetBackgroundUpdateStrategy] {ex}");
                throw;
            }
        }

        private static IAppLaunchStrategy GetInstallSilentStrategy()
        {
            var processDtoBuilder = new ProcessDtoBuilder(new InstallSilentDestinationDirectory(), new PreviousDestinationDirectory(), new TempDestinationDirectory());
            // The validators are handed over as a list in this order. The silent install checks
            // the connection and whether any version is installed.
            var validators = new List<ILaunchValidator>
            {
                App.Get<InternetConnectionValidator>(), App.Get<AnyVersionInstalledValidator>()
            };

            return new InstallSilentStrategy(processDtoBuilder, validators);
        }

        private static IAppLaunchStrategy GetInstallStrategy()
        {
            var processDtoBuilder = new ProcessDtoBuilder(new InstallDestinationDirectory(), new PreviousDestinationDirectory(), new TempDestinationDirectory());
            // The interactive install uses four validators, a longer set than the silent one.
            var installValidators = new List<ILaunchValidator>
            {
                App.Get<InternetConnectionValidator>(), App.Get<StandaloneConvertationValidator>(),
                App.Get<NewerOrSameVersionInstalledValidator>(),
                App.Get<IsInstallerVersionUnsupportedValidator>()
            };

            return new InstallStrategy(processDtoBuilder, installValidators);
        }
        private static IAppLaunchStrategy GetUninstallStrategy()
        {
            // Uninstall receives no validators, only the builder.
            var processDtoBuilder = new ProcessDtoBuilder(new PreviousDestinationDirectory(), new PreviousDestinationDirectory(), new TempDestinationDirectory());
            return new UninstallStrategy(processDtoBuilder);
        }
    }
}
