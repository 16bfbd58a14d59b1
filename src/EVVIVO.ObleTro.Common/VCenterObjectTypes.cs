/*
 * String constants naming vCenter managed object types, for places where a type must be given by
 * name.
 */
namespace EVVIVO.ObleTro.Common
{
    public static class VCenterObjectTypes
    {
        public const string Datacenter = "Datacenter";
        public const string VirtualMachine = "VirtualMachine";
        public const string HostSystem = "HostSystem";
        public const string ContainerView = "ContainerView";
    }
}
