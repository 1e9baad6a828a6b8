using System;
using LicenseServer;

namespace DD.classes
{
    /// <summary>
    /// Licence state: the edition the licence server granted for the stored key. The key is kept in the
    /// registry and confirmed with the server once per run, so nothing but the server's yes activates;
    /// a key that can't be read leaves it not activated.
    /// </summary>
    public static class ActivationHelper
    {
        private static string licence;

        public static bool IsActivated => GetLicence().Length > 0;

        /// <summary>
        /// The licensed edition, or "" when not activated.
        /// </summary>
        public static string GetLicence()
        {
            if (licence == null)
            {
                string key = "";
                try { key = RegistryHelper.GetStringValue("LicenceKey", ""); }
                catch (Exception) { }
                licence = (key.Length > 0 ? LicenseService.Activate(key) : null) ?? "";
            }
            return licence;
        }

        /// <summary>
        /// Checks the form of an upper-cased, trimmed key only: letters, digits and dashes.
        /// </summary>
        public static bool CheckKey(string key)
        {
            if (string.IsNullOrEmpty(key)) return false;
            foreach (char c in key)
                if (!(c >= 'A' && c <= 'Z' || c >= '0' && c <= '9' || c == '-')) return false;
            return true;
        }

        internal static void SetActivated(string key, string edition)
        {
            RegistryHelper.SaveStringValue(key, "LicenceKey");
            licence = edition;
        }
    }
}
