/*
 * Runs a deployment stage that disables DRS for a virtual machine. It reads the machine reference
 * from the shared stage context, starts a DRS-disabling task against the host from the user's
 * input, and blocks until the task finishes. A VCenterException raised while waiting becomes a
 * failed StageResult.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class DrsDisableStage : DeployStage
    {
        private readonly string _machinePropId;

        public DrsDisableStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            // The id is the key used later to fetch the machine reference from the context, so it
            // must pass the string check here.
            Invariant.IsValidString(machinePropId, "machinePropId");

            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.DisableDrsStage;
        }

        protected override StageResult WaitChanges()
        {
            // A machine reference must already be stored in the context under _machinePropId when
            // this stage runs.
            VimApi.ManagedObjectReference vm = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);
            VmTasks vmTasks = Context.DeployInfo.MachineManager;
            UserInputParams userParams = Context.GetUserInputParams();
            VimApi.ManagedObjectReference targetHost = userParams.Host.ServerObjectReference;
            // Starting the task sits outside the try, so an exception from StartDrsDisabling
            // propagates instead of becoming a stage result.
            VimApi.ManagedObjectReference drsDisableTask = vmTasks.StartDrsDisabling(vm, targetHost);
            try
            {
                vmTasks.WaitTaskFinished(drsDisableTask);
            }
            catch (VCenterException ex)
            {
                return new StageResult(ex);
            }

            return StageResult.Successful();
        }
    }
}
