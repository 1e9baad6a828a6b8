/*
 * Holds a window's position, size and state, reading them from registry values through
 * RegistryHelper on construction and writing them back in Save. An optional window name becomes a
 * value-name prefix, so several windows keep separate values. After loading, the constructors
 * clamp the size to the virtual screen and then move the window back into view, in that order,
 * because the move uses the clamped size. The class itself references no window object.
 */
using System.Windows;
using System;

namespace DD.classes
{
    public class UserPreferences
    {
        double _windowTop;
        double _windowLeft;
        double _windowHeight;
        double _windowWidth;
        WindowState _windowState;

        public static int SortCount { get { return 8; } } 

        public double WindowTop
        {
            get { return _windowTop; }
            set { _windowTop = value; }
        }

        public double WindowLeft
        {
            get { return _windowLeft; }
            set { _windowLeft = value; }
        }

        public double WindowHeight
        {
            get { return _windowHeight; }
            set { _windowHeight = value; }
        }

        public double WindowWidth
        {
            get { return _windowWidth; }
            set { _windowWidth = value; }
        }

        public WindowState WindowState
        {
            get { return _windowState; }
            set { _windowState = value; }
        }

        /// <summary>
        /// Empty for the main window; otherwise it prefixes each registry value name, so "Options"
        /// gives "Options_WindowTop".
        /// </summary>
        private string WindowName { get; set; }


        //Default constructor
        public UserPreferences()
        {
            //If loading main window location and size
            WindowName = "";

            Load();
            SizeToFit();
            MoveIntoView();
        }

        //Constructor called if user prefs has a name
        public UserPreferences(string wName)
        {
            //Set the window name
            WindowName = wName;

            Load();
            SizeToFit();
            MoveIntoView();
        }

        //Function to resize window to fit current screen if necessary
        public void SizeToFit()
        {
            if (_windowHeight > SystemParameters.VirtualScreenHeight)
                _windowHeight = System.Windows.SystemParameters.VirtualScreenHeight;

            if (_windowWidth > SystemParameters.VirtualScreenWidth)
                _windowWidth = System.Windows.SystemParameters.VirtualScreenWidth;
        }


        //Function to move window into view if necessary
        public void MoveIntoView()
        {
            // A window counts as off screen once more than half its height or width lies past the
            // bottom or right edge, and it is then pulled back so its far edge meets that edge: on
            // a 1080-high screen, top 900 and height 400 give 1100 > 1080, so top becomes 680.
            if (_windowTop + (_windowHeight / 2) > SystemParameters.VirtualScreenHeight)
                _windowTop = System.Windows.SystemParameters.VirtualScreenHeight - _windowHeight;

            if (_windowLeft + (_windowWidth / 2) > SystemParameters.VirtualScreenWidth)
                _windowLeft = System.Windows.SystemParameters.VirtualScreenWidth - _windowWidth;

            // Clamping to zero runs after the bottom and right adjustment so the top-left corner
            // stays on screen even if that step produced a negative value.
            if (_windowTop < 0)
                _windowTop = 0;

            if (_windowLeft < 0)
                _windowLeft = 0;
        }

        private void Load()
        {
            try
            {
                string prefix = WindowName;

                // The underscore is added only for a named window, which keeps the main window's
                // value names unprefixed.
                if (prefix.Length > 0)
                    prefix += "_";

                // Values are stored as integers, so positions come back whole. The defaults are a
                // 1250 by 680 window at 0,0 in state 0, which is Normal.
                _windowTop = RegistryHelper.GetIntValue(prefix + "WindowTop", 0);
                _windowLeft = RegistryHelper.GetIntValue(prefix + "WindowLeft", 0);
                _windowHeight = RegistryHelper.GetIntValue(prefix + "WindowHeight", 680);
                _windowWidth = RegistryHelper.GetIntValue(prefix + "WindowWidth", 1250);
                _windowState = (WindowState)RegistryHelper.GetIntValue(prefix + "WindowState", 0);

                //center main window if never saved
                if (_windowTop == 0 && _windowLeft == 0)
                {
                    double myWidth = SystemParameters.PrimaryScreenWidth;
                    double myHeight = SystemParameters.PrimaryScreenHeight;

                    var w = _windowWidth;
                    var h = _windowHeight;
                    _windowLeft = myWidth / 2 - w / 2;
                    _windowTop = myHeight / 2 - h / 2;
                }
            }
            catch (Exception){ }
        }

        public void Save()
        {
            // Nothing is written while minimized, so the last non-minimized state is what gets
            // restored.
            if (_windowState != WindowState.Minimized)
            {
                try
                {
                    string prefix = WindowName;

                    if (prefix.Length > 0)
                        prefix += "_";

                    RegistryHelper.SaveIntValue(((int)_windowState), prefix + "WindowState");

                    // Bounds are stored only in Normal state, so a maximized window keeps its
                    // earlier restored size and position in the registry; the doubles are
                    // truncated to integers.
                    if (_windowState == WindowState.Normal)
                    {
                        RegistryHelper.SaveIntValue(((int)_windowTop), prefix + "WindowTop");
                        RegistryHelper.SaveIntValue(((int)_windowLeft), prefix + "WindowLeft");
                        RegistryHelper.SaveIntValue(((int)_windowHeight), prefix + "WindowHeight");
                        RegistryHelper.SaveIntValue(((int)_windowWidth), prefix + "WindowWidth");
                    }
                }
                catch (Exception) { }
            }
        }
    }
}
