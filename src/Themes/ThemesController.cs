/*
 * Chooses and loads the application's light or dark WPF theme. ApplyTheme first follows the
 * Windows "apps use light theme" setting, then lets a stored "Theme" registry value override it,
 * and passes the result to SetTheme. SetTheme maps the enum to a XAML file under Themes/ and swaps
 * it into the first merged resource dictionary.
 */
using System;
using System.Windows;

namespace DD.Themes
{
    public static class ThemesController
    {
        public enum ThemeTypes
        {
            Light,
            Dark,
        }

        public static ThemeTypes CurrentTheme { get; set; }

        /// <summary>
        /// Slot 0 of the application's merged dictionaries is treated as the theme slot, so the app
        /// must already have one merged dictionary there; replacing it makes resources that resolve
        /// through the application dictionaries use the new theme's values.
        /// </summary>
        private static ResourceDictionary ThemeDictionary
        {            
            get { return Application.Current.Resources.MergedDictionaries[0]; }
            set { Application.Current.Resources.MergedDictionaries[0] = value; }
        }

        private static void ChangeTheme(System.Uri uri)
        {
            ThemeDictionary = new ResourceDictionary() { Source = uri };
        }

        public static void SetTheme(ThemeTypes theme)
        {
            string themeName = null;
            // CurrentTheme is updated before the XAML is loaded, so it reports the requested theme
            // even if loading then fails.
            CurrentTheme = theme;

            switch (theme)
            {
                case ThemeTypes.Light:
                    themeName = "LightTheme";
                    break;

                case ThemeTypes.Dark:
                    themeName = "DarkTheme";
                    break;
            }

            try
            {
                // Exceptions from building the URI or loading the dictionary are caught and
                // dropped; the dictionary already in slot 0 stays in place.
                if (!string.IsNullOrEmpty(themeName))
                    ChangeTheme(new Uri($"Themes/{themeName}.xaml", UriKind.Relative));
            }
            catch
            {
            }
        }

        /// <summary>
        /// A missing Personalize key or a missing value is treated as light (default 1); only a
        /// stored 1 reads as light.
        /// </summary>
        public static bool AppsUseLightTheme
        {
            get
            {
                string registryPath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryPath, false);

                if (key != null)
                {
                    return Convert.ToInt32(key.GetValue("AppsUseLightTheme", 1)) == 1; 
                }

                return true;
            }
        }

        public static bool SystemUsesLightTheme
        {
            get
            {
                string registryPath = @"Software\Microsoft\Windows\CurrentVersion\Themes\Personalize";

                var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(registryPath, false);

                if (key != null)
                {
                    return Convert.ToInt32(key.GetValue("SystemUsesLightTheme", 1)) == 1;
                }

                return true;
            }
        }

        public static void ApplyTheme()
        {            
            ThemeTypes theme = AppsUseLightTheme ? ThemeTypes.Light : ThemeTypes.Dark;                        

            // Values of 0 or below keep the Windows-derived choice, 1 forces Light and any other
            // positive value forces Dark, e.g. 2 gives Dark.
            int themeReg = classes.RegistryHelper.GetIntValue("Theme", 0);

            if (themeReg > 0)
            {
                theme = themeReg == 1 ? ThemeTypes.Light : ThemeTypes.Dark;
            }

            SetTheme(theme);
        }
    }
}
