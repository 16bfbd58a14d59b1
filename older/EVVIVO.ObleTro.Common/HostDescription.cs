/*
 * Plain holder for a host's moid, name and server object reference.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class HostDescription
    {
        public string Moid { get; set; }
        public string Name { get; set; }
        public ManagedObjectReference ServerObjectReference { get; set;}
    }
}
