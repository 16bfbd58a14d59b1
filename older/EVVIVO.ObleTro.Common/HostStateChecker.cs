/*
 * Reduces a host's runtime info to one HostState by checking conditions in a fixed priority order.
 * Connection is checked first, then maintenance mode, then power state. Anything not caught by
 * these checks is reported as Available.
 */
using VimApi;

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

    public class HostStateChecker
    {
        private readonly HostRuntimeInfo _runtime;

        public HostStateChecker(HostRuntimeInfo runtime)
        {
            _runtime = runtime;
        }

        public HostState GetState()
        {
            // This must come before the general connection check below, or notResponding hosts
            // would be reported as Disconnected.
            if (_runtime.connectionState == HostSystemConnectionState.notResponding)
            {
                return HostState.NotResponding;
            }

            if (_runtime.connectionState != HostSystemConnectionState.connected)
            {
                return HostState.Disconnected;
            }

            // Maintenance is checked before power, so a host in maintenance mode and standby
            // reports InMaintenanceMode.
            if (_runtime.inMaintenanceMode)
            {
                return HostState.InMaintenanceMode;
            }

            if (_runtime.powerState == HostSystemPowerState.standBy)
            {
                return HostState.StandBy;
            }

            // StandBy was already handled above, so this catches the remaining non-on power
            // states.
            if (_runtime.powerState != HostSystemPowerState.poweredOn)
            {
                return HostState.PoweredOff;
            }

            return HostState.Available;
        }
    }
}
