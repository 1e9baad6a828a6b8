// Stand-in for the vendor's online licence service, which activates a key and names the licensed edition.
// That service can't be reached here, so this plain stand-in refuses every request.
namespace LicenseServer
{
    public static class LicenseService
    {
        /// <summary>
        /// Asks the service to activate the key. Returns the licensed edition, or null when it refuses.
        /// </summary>
        public static string Activate(string key)
        {
            return null;
        }
    }
}
