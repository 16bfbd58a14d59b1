/*
 * Deploy stage that reads the VM reference another stage stored in the shared context, starts a
 * vCenter task through the machine manager to change the connected options of an Ethernet card on
 * that VM, and waits for it. A VCenterException while waiting becomes a failed StageResult.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class DisconnectFromVShieldStage : DeployStage
    {
        private readonly string _machinePropId;

        public DisconnectFromVShieldStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.DisconnectFromVshieldNetworkStage;
        }

        protected override StageResult WaitChanges()
        {
            var vmMoRef = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);
            VmTasks vmTasks = Context.DeployInfo.MachineManager;

            // Only the wait is inside the try, so an exception while starting the task leaves this
            // method instead of becoming a StageResult.
            var task = vmTasks.SetDeviceConnectedOptions<VimApi.VirtualEthernetCard>(vmMoRef, 1, false, false);

            try
            {
                vmTasks.WaitTaskFinished(task);
            }
            catch (Common.VCenterException e)
            {
                return new StageResult(e);
            }

            return StageResult.Successful();
        }
    }
}
