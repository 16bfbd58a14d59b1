using System.Collections.Generic;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Информация о виртуальной машине
    /// </summary>
    public class VirtualMachine
    {
        /// <summary>
        /// Plain data holder describing a machine and its host.
        /// </summary>
        public string Name { get; set; }
        public string HostMoid { get; set; }
        public IList<VAppProductInfo> InstalledProducts { get; set; }
        public ManagedObjectReference ServerObject { get; set; }
    }
}
