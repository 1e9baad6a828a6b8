using System;
using LicenseServer;

namespace DD.classes
{
    /// <summary>
    /// Activates a key with the licence server on the caller's thread, raising Begin and then Complete;
    /// a refusal leaves the app not activated.
    /// </summary>
    public class ActivationProcessHelper
    {
        public EventHandler OnActivationBeginHandler { get; set; }
        public EventHandler OnActivationCompleteHandler { get; set; }
        public EventHandler OnTryAgainHandler { get; set; }

        public void DoActivate(string key)
        {
            OnActivationBeginHandler?.Invoke(this, EventArgs.Empty);
            string edition = LicenseService.Activate(key);
            if (!string.IsNullOrEmpty(edition))
                ActivationHelper.SetActivated(key, edition);
            OnActivationCompleteHandler?.Invoke(this, EventArgs.Empty);
        }
    }
}
