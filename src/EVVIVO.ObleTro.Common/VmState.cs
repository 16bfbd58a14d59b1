/*
 * States a virtual machine can be reported in; Unknown is the default value.
 */
namespace EVVIVO.ObleTro.Common
{
    public enum VmState
    {
        Unknown,
        Disconnected,
        PoweredOff,
        Available
    }
}
