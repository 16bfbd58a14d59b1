/*
 * Reduces a VM's runtime info to a VmState. Connection is checked before power, so a disconnected
 * VM reports Disconnected whatever its power state.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public enum VmState
    {
        Unknown,
        Disconnected,
        PoweredOff,
        Available
    }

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

            // Any state other than poweredOn, including suspended, maps to PoweredOff.
            if (_runtime.powerState != VirtualMachinePowerState.poweredOn)
            {
                return VmState.PoweredOff;
            }

            // GetState never returns Unknown.
            return VmState.Available;
        }
    }
}
