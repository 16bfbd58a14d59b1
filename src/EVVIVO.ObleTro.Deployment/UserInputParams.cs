/*
 * Holds one user's choices for an appliance import as settable properties. VmImporter reads them
 * to build the import specification, and because it enumerates NetworkMaping and CustomProperties,
 * those two must not be null.
 */
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.Deployment
{
    public class UserInputParams
    {
        public HostInfo Host { get; set; }
        public string Provisioning { get; set; }
        public string SvmName { get; set; }
        public string OriginalSvmName { get; set; }
        public VimApi.ManagedObjectReference Datastore { get; set; }
        public IList<VimApi.OvfNetworkMapping> NetworkMaping { get; set; }
        public IDictionary<string, string> CustomProperties { get; set; }
        public string installedProductVersion { get; set; }
    }
}
