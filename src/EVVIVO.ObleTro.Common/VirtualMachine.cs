using System.Collections.Generic;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Plain data holder; Host and HostMoid are set separately and nothing here keeps them in sync.
    /// </summary>
    public class VirtualMachine
    {
        public string Name { get; set; }

        public ManagedObjectReference Host { get; set; }

        public string HostMoid { get; set; }

        // Absence of value means that property wasn`t gathered
        // Empty list means that machine has none installed product
        public IList<VAppProductInfo> InstalledProducts { get; set; }

        public ManagedObjectReference ServerObject { get; set; }
   }
}
