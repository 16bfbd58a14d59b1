/*
 * Reduces a VM's runtime info to one VmState: anything not connected is Disconnected, and any
 * connected VM that is not powered on, including a suspended one, is PoweredOff.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
   public class VmStateChecker
   {
      private readonly VirtualMachineRuntimeInfo _runtime;

      public VmStateChecker(VirtualMachineRuntimeInfo runtime)
      {
         _runtime = runtime;
      }

      public VmState GetState()
      {
         if (_runtime.connectionState != VirtualMachineConnectionState.connected)
         {
            return VmState.Disconnected;
         }

         if (_runtime.powerState != VirtualMachinePowerState.poweredOn)
         {
            return VmState.PoweredOff;
         }

         return VmState.Available;
      }
   }
}
