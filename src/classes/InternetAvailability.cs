/*
 * Asks the WinINet InternetCheckConnection function whether a connection to the given URL can be
 * made and returns its boolean answer.
 */
using System.Runtime.InteropServices;

namespace DD.classes;

public class InternetAvailability
{
    [DllImport("wininet.dll")]
    private static extern bool InternetCheckConnection(string url, int flag,int ReservedValue);

    public static bool IsUrlAvailable(string url)
    {
        return InternetCheckConnection(url, 1, 0);
    }
}
