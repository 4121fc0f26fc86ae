/*
 * Holds the installer themes in static state and picks the one the installer shows. Initialize
 * stores the list, sets the required disk space from the current theme, then raises ThemesLoaded.
 * Current is recomputed on every read. It returns the theme whose ThemeId matches the payload,
 * otherwise a game theme matched by the payload's AppId (skipped in upgrade mode), otherwise the
 * generic "new" theme for GameId.None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SetupWPF.Base.LoC;
using SetupWPF.Base.Managers;
using SetupWPF.Model.Games.Composites;
using SetupWPF.Model.Payloads;

namespace SetupWPF.Model.Games
{
    public static class GameThemeManager
    {
        public static event Action ThemesLoaded;

        /// <summary>
        /// Null until Initialize runs, and Current returns null while it is.
        /// </summary>
        public static List<InstallerTheme> InstallerThemes { get; private set; }

        public static InstallerTheme Current
        {
            get
            {
                if (InstallerThemes == null)
                {
                    return null;
                }

                var themeId = Payload.Data?.ThemeId;
                if (themeId != null)
                {
                    var currentById = GetThemeById(themeId);
                    if (currentById != null)
                    {
                        return currentById;
                    }
                }

                return DefaultInstallerTheme();
            }
        }

        /// <summary>
        /// GameId.None formatted with "D" is its number as text, so the default is the "new" theme
        /// whose GameId holds that number. The result is null when no theme matches.
        /// </summary>
        private static InstallerTheme DefaultInstallerTheme()
        {
            var defaultInstallerTheme = InstallerThemes.FirstOrDefault(x =>
                x.TemplateOptions.InstallerType == "new" && x.TemplateOptions.GameId == GameId.None.ToString("D")
            );
            
            if (App.Get<AppVersionManager>().IsUpgradeMode())
            {
                return defaultInstallerTheme;
            }

            return GameThemeOrDefault() ?? defaultInstallerTheme;
        }

        /// <summary>
        /// Requires a payload GameId and a non-zero AppId, then matches themes against the AppId
        /// value.
        /// </summary>
        private static InstallerTheme GameThemeOrDefault()
        {
            if (Payload.Data?.GameId == null)
            {
                return null;
            }

            var appId = Payload.Data?.AppId;
            if (appId == null || appId == 0)
            {
                return null;
            }

            return InstallerThemes.FirstOrDefault(x =>
                x.TemplateOptions.InstallerType == "new" && IsEqual(x.TemplateOptions.GameId, appId.Value)
            );
        }

        public static void Initialize(List<InstallerTheme> themes)
        {
            // Themes must be stored before RequiredDiskSpaceInit, which reads Current, and the
            // event fires last so handlers see both the themes and the disk-space setting.
            InstallerThemes = themes;
            RequiredDiskSpaceInit();
            ThemesLoaded?.Invoke();
        }

        /// <summary>
        /// Tries three tiers in order: the same game with the given flow type, then a non-"new"
        /// theme for that game with no flow type, then any theme whose GameId is 0.
        /// </summary>
        private static InstallerTheme GetThemeByGameId(int? id, FlowType? flowType)
        {
            if (id == null)
            {
                return null;
            }

            InstallerTheme theme = null;
            if (flowType != null)
            {
                theme = InstallerThemes.FirstOrDefault(x =>
                    IsEqual(x.TemplateOptions.GameId, id.Value) && x.TemplateOptions.FlowType == flowType.Value.ToString()
                );
            }

            if (theme == null)
            {
                theme = InstallerThemes
                    .Where(x => x.TemplateOptions.InstallerType != "new")
                    .FirstOrDefault(x =>
                        IsEqual(x.TemplateOptions.GameId, id.Value) && string.IsNullOrEmpty(x.TemplateOptions.FlowType)
                    );
            }

            if (theme == null)
            {
                return InstallerThemes.FirstOrDefault(x => IsEqual(x.TemplateOptions.GameId, 0));
            }

            return theme;
        }

        private static InstallerTheme GetThemeById(string themeId)
        {
            return InstallerThemes.FirstOrDefault(x => x.TemplateOptions.ThemeId == themeId);
        }

        /// <summary>
        /// A null or non-numeric string never matches, while "07" matches 7 because the text is
        /// parsed before comparing.
        /// </summary>
        private static bool IsEqual(string idStr, int id)
        {
            return int.TryParse(idStr, out var parseId) && parseId == id;
        }

        private static void RequiredDiskSpaceInit()
        {
            // A missing or non-numeric value leaves AppSettings untouched; "2048" calls Init with
            // 2048.
            if (long.TryParse(Current?.TemplateOptions?.RequiredDiskSpaceAmountMb, out long mb))
            {
                AppSettings.Init(mb);
            }
        }
    }
}
