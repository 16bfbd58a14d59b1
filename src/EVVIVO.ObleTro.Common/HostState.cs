/*
 * States a host can be reported in; Unknown is the default value.
 */
namespace EVVIVO.ObleTro.Common
{
    public enum HostState
    {
        Unknown,
        NotResponding,
        Disconnected,
        InMaintenanceMode,
        PoweredOff,
        StandBy,
        Available
    }
}
