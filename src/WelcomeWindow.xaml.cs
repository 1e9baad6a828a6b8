/*
 * Closes when the welcome panel asks it to. On close, if the UserAgreements registry value is 0 or
 * missing, it calls the panel's disagree handler and does not raise OnCloseEvent.
 */
using DD.classes;
using System;
using System.Windows;

namespace DD
{
    /// <summary>
    /// Interaction logic for WelcomeWindow.xaml
    /// </summary>
    public partial class WelcomeWindow : Window
    {
        public event EventHandler OnCloseEvent;

        public WelcomeWindow()
        {
            InitializeComponent();
            panWelcome.OnCloseActionHandler += OnCloseActionHandler;
        }

        private void OnCloseActionHandler(object sender, EventArgs e) {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            if(RegistryHelper.GetIntValue("UserAgreements", 0)== 0)
            {
                panWelcome.BtnDisagree_Click(sender,null);
                return;
            }
            OnCloseEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
