/*
 * Deploy stage that deregisters a service VM from the vShield manager. It reads the machine
 * reference from the shared context under the constructor's key and uses the reference's Value
 * string as the identifier.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi;
using VimApi;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    /// <summary>
    /// Отменяет регистрацию NORVEVEL.
    /// </summary>
    internal sealed class UnregisterStage : DeployStage
    {
        public UnregisterStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Resources.UnregisteringStage;
        }

        protected override StageResult WaitChanges()
        {
            ManagedObjectReference svmMorf = Context.GetProperty<ManagedObjectReference>(_machinePropId);

            var info = Context.DeployInfo;
            VShieldManagerHelper vShieldManger = info.VShieldManager;            

            // Deregistration happens only while the machine is activated, so running the stage on
            // an already deregistered machine still succeeds.
            if (vShieldManger.IsSvmActivated(svmMorf.Value))
            {
                vShieldManger.DeregisterSvm(svmMorf.Value);
            }

            return StageResult.Successful();
        }

        private readonly string _machinePropId;
    }
}
