/*
 * Plain value records for a vendor and a solution, each with an id, title and description; a
 * solution also carries an IP endpoint location.
 */
using System.Net;

using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model;

namespace EVVIVO.ObleTro.Gui.VShieldApi
{
    public struct VendorInfo
    {
        public string Id;
        public string Title;
        public string Description;
    }

    public struct SolutionInfo
    {
        public string Id;
        public string Title;
        public string Description;
        public IPEndPoint Location;
    }
}
