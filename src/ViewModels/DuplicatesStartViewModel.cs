/*
 * Drives a two-state start screen: a splash view shown on construction, replaced by a main view
 * once OKAction runs. The SplashViewVisible setter keeps the two visibility flags opposite. The
 * navigation overrides set which header buttons show while the screen is active and clear them as
 * it closes.
 */
using DD.Resources.Strings;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace DD.ViewModels
{
    public class DuplicatesStartViewModel : BaseViewModel
    {
        public static DependencyProperty SplashViewVisibleProperty =
            DependencyProperty.Register("SplashViewVisible", typeof(bool), typeof(DuplicatesStartViewModel));
        public static DependencyProperty MainViewVisibleProperty =
            DependencyProperty.Register("MainViewVisible", typeof(bool), typeof(DuplicatesStartViewModel));

        public DuplicatesStartViewModel()
        {
            // Going through the setter also sets MainViewVisible to false, so the screen opens
            // with only the splash showing.
            SplashViewVisible = true;
        }

        public override void WillClosingView()
        {
            base.WillClosingView();
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = false;
            MainButtonVisible = MainButtonEnable = false;
        }

        public override void UpdateNaviControls()
        {
            base.UpdateNaviControls();
            Title = "Disk Drill";
            BackButtonEnable = false;
            HomeButtonVisible = HomeButtonEnable = false;
            HelpButtonEnable = HelpButtonVisible = true;            
        }

        public override void OKAction(object sender, HandledEventArgs args)
        {
            base.OKAction(sender, args);
            // Through the setter, this also turns MainViewVisible on, so the main view replaces
            // the splash.
            SplashViewVisible = false;
        }

        public bool SplashViewVisible
        {
            get { return (bool)GetValue(SplashViewVisibleProperty); }
            set
            {
                SetValue(SplashViewVisibleProperty, value);
                OnPropertyChanged("SplashViewVisible");

                // In this class MainViewVisible is written only here, so setting SplashViewVisible
                // is how the view switches, and the two flags never both read true after a set.
                MainViewVisible = !SplashViewVisible;
            }
        }
        public bool MainViewVisible
        {
            get { return (bool)GetValue(MainViewVisibleProperty); }
            set
            {
                SetValue(MainViewVisibleProperty, value);
                OnPropertyChanged("MainViewVisible");
            }
        }
    }
}
