/*
 * Reports that a license check is required exactly when the NetExt client at the given host says
 * service insertion is unsupported.
 */
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;

namespace EVVIVO.ObleTro.Gui.VShieldApi
{
    public static class VShieldUtil
    {
        public static bool IsLicenseCheckRequired(string host, int port, string userName, string password)
        {
            var netExtClient = new NetExtClient(host, port, userName, password);

            return !netExtClient.IsServiceInsertionSupported();
        }
    }
}
