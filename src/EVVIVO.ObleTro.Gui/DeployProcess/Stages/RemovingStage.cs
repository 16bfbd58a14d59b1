/*
 * Destroys a virtual machine as a deployment stage. It looks up the machine reference stored in
 * the stage context under the given property id, starts a destroy task and waits for it. A
 * VCenterException during the wait is returned as a failed StageResult rather than thrown.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class RemovingStage : DeployStage
    {
        private readonly string _machinePropId;

        public RemovingStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");

            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.RemovingStage;
        }

        protected override StageResult WaitChanges()
        {
            VimApi.ManagedObjectReference vm = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);
            var vmTasks = Context.DeployInfo.MachineManager;

            // This call is outside the try, so a failure while starting the destroy propagates to
            // the caller.
            VimApi.ManagedObjectReference destroyTask = vmTasks.StartDestroy(vm);
            try
            {
                vmTasks.WaitTaskFinished(destroyTask);
            }
            catch (VCenterException ex)
            {
                return new StageResult(ex);
            }

            return StageResult.Successful();
        }
    }
}
