/*
 * Maps a vSphere host's runtime info to a single HostState, checking connection, then maintenance
 * mode, then power state, so the first condition that matches wins.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
   public class HostStateChecker
   {
      private readonly HostRuntimeInfo _runtime;

      public HostStateChecker(HostRuntimeInfo runtime)
      {
         _runtime = runtime;
      }

      public HostState GetState()
      {
         if (_runtime.connectionState == HostSystemConnectionState.notResponding)
         {
            return HostState.NotResponding;
         }

         // Any connection state other than connected or notResponding yields Disconnected.
         if (_runtime.connectionState != HostSystemConnectionState.connected)
         {
            return HostState.Disconnected;
         }

         // A connected host in maintenance mode reports this even when it is also on standby or
         // powered off.
         if (_runtime.inMaintenanceMode)
         {
            return HostState.InMaintenanceMode;
         }

         if (_runtime.powerState == HostSystemPowerState.standBy)
         {
            return HostState.StandBy;
         }

         // Any power state other than poweredOn or standBy, such as poweredOff, reports
         // PoweredOff.
         if (_runtime.powerState != HostSystemPowerState.poweredOn)
         {
            return HostState.PoweredOff;
         }

         return HostState.Available;
      }
   }
}
