/*
 * Plain data holder pairing a network name with its managed object reference.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class NetworkDescription
    {
        public string Name { get; set; }
        public ManagedObjectReference ServerObject { get; set; }
    }
}
