/*
 * Deploy stage that powers on a virtual machine whose reference an earlier stage stored in the
 * shared context under the key given to the constructor. It starts the power-on task through the
 * machine manager and blocks until that task finishes. A VCenterException from the wait becomes a
 * failed StageResult instead of escaping the stage.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.MachineConfiguration;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class PoweringOnStage : DeployStage
    {
        public PoweringOnStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Resources.PoweringOnStage;
        }

        protected override StageResult WaitChanges()
        {
            var machine = Context.GetProperty<ManagedObjectReference>(_machinePropId);
            VmTasks machineManger = Context.DeployInfo.MachineManager;

            var task = machineManger.StartPowerOn(machine);

            try
            {
                machineManger.WaitTaskFinished(task);
            }
            catch (VCenterException eTaskFailed)
            {
                // Only the wait is guarded; an exception from StartPowerOn itself is not caught
                // here.
                return new StageResult(eTaskFailed);
            }

            return StageResult.Successful();
        }
        
        private readonly string _machinePropId;
    }
}
