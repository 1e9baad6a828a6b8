using DD.classes;
using DD.Commands;
using DD.Resources.Strings;
using DD.Themes;
using DD.ViewModels;
using DDCore;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;

namespace DD
{
    /// <summary>
    /// The application: sets up strings, language and theme, then shows the main window.
    /// It also keeps the free recovery allowance of an unactivated copy.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The free edition recovers up to 500 MB.
        /// </summary>
        public ulong AllowedLimit => 500UL * 1024 * 1024;

        /// <summary>
        /// What is left of the free allowance after the bytes already recovered.
        /// </summary>
        public double LeftLimit => Math.Max(0, (double)AllowedLimit - RegistryHelper.GetLongValue("RestoredSize", 0));

        public void AppendRestoredSize(ulong size)
        {
            RegistryHelper.SaveLongValue(RegistryHelper.GetLongValue("RestoredSize", 0) + size, "RestoredSize");
        }

        /// <summary>
        /// Lets a recovery of the marked files through when activated or when it fits what is
        /// left; otherwise shows the limits window and refuses.
        /// </summary>
        public bool CheckAvailableRestoreLimt()
        {
            if (ActivationHelper.IsActivated)
                return true;
            ulong marked = SessionManager.shared.selectedSize - SessionManager.shared.selectedSizeVault;
            if (marked <= LeftLimit)
                return true;
            ShowLimitAlert(MainCommands.cmdMain);
            return false;
        }

        /// <summary>
        /// Opens the limits window; after an activation there the given command runs again.
        /// </summary>
        public void ShowLimitAlert(MainCommands completeCommand)
        {
            var limits = new LimitsWindow { CompleteCommand = completeCommand, Owner = MainWindow };
            limits.OnActivateActionHandler += (s, e) => Global.Instance.MainCommand.Execute(s);
            limits.ShowDialog();
        }

        /// <summary>
        /// The reseller name this copy was set up for, empty for the plain edition.
        /// </summary>
        public static string GetDDCustomName()
        {
            return RegistryHelper.GetStringValue("CustomName", "");
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            // The welcome window must not end the program when it closes.
            ShutdownMode = ShutdownMode.OnExplicitShutdown;

            Localizer.LocalizeString = key => Default_aspx.ResourceManager.GetString(key, Default_aspx.Culture) ?? key;
            string language = RegistryHelper.GetStringValue("Language", "");
            if (language.Length > 0)
            {
                try
                {
                    CultureInfo culture = new CultureInfo(language);
                    CultureInfo.DefaultThreadCurrentUICulture = culture;
                    Thread.CurrentThread.CurrentUICulture = culture;
                }
                catch (CultureNotFoundException)
                {
                }
            }
            ThemesController.ApplyTheme();
            // The engine settings kept in statics start as the preferences left them.
            Utils.ChangeAppStatic();
            Scanner.shared.scanFreeSpaceOnly = RegistryHelper.GetIntValue("DeepScanFreeSpace", 1) == 1;

            // Declining the agreement in the welcome window quits the program there.
            if (RegistryHelper.GetIntValue("UserAgreements", 0) == 0)
            {
                new WelcomeWindow().ShowDialog();
            }

            var window = new DDWindow();
            MainWindow = window;
            ShutdownMode = ShutdownMode.OnMainWindowClose;
            window.DataContext = new MainViewModel();
            window.Show();

            string file = e.Args.FirstOrDefault(a => new[] { ".dmg", ".ddscan", ".ddwscan" }.Contains(Path.GetExtension(a).ToLower()));
            if (file != null)
            {
                Global.Instance.MainCommand.Execute(MainCommands.cmdOpenFile, file);
            }
        }
    }
}
