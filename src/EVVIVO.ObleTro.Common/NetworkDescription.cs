/*
 * Pairs a network's name with its managed object reference.
 */
namespace EVVIVO.ObleTro.Common
{
    public class NetworkDescription
    {
        public string Name { get; set; }

        public VimApi.ManagedObjectReference ServerObject { get; set; }
    }
}
