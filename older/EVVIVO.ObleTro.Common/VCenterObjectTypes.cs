/*
 * Holds the vCenter managed object type names as string constants.
 */
namespace EVVIVO.ObleTro.Common
{
    public abstract class VCenterObjectTypes
    {
        public const string VirtualMachine = "VirtualMachine";
        public const string HostSystem = "HostSystem";
        public const string ContainerView = "ContainerView";
    }
}
