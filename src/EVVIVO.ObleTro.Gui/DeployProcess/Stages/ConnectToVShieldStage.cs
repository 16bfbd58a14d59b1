/*
 * Deploy stage that sets the connection options of a virtual machine's Ethernet card and waits for
 * the vCenter task to finish. The machine reference comes from the shared stage context under the
 * id given at construction.
 */
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    sealed internal class ConnectToVShieldStage : DeployStage
    {
        private readonly string _machinePropId;

        public ConnectToVShieldStage(StageCommonContext context, string machinePropId)
            :base(context)
        {
            // The id is required because WaitChanges reads the machine reference from the context
            // by it.
            Invariant.IsValidString(machinePropId, "machinePropId");
            
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Resources.ConnectToVshieldNetworkStage;
        }

        protected override StageResult WaitChanges()
        {
            var machine = Context.GetProperty<ManagedObjectReference>(_machinePropId);
            var vmTasks = Context.DeployInfo.MachineManager;
            var task = vmTasks.SetDeviceConnectedOptions<VirtualEthernetCard>(machine, 1, true, true);

            try
            {
                vmTasks.WaitTaskFinished(task);
            }
            catch (VCenterException e)
            {
                // Only VCenterException becomes a failed result; any other exception leaves the
                // stage.
                return new StageResult(e);
            }

            return StageResult.Successful();
        }
    }
}
