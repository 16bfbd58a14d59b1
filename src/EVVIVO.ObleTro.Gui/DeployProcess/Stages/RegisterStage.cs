/*
 * Deployment stage that registers a deployed virtual machine with the vShield Manager taken from
 * the deployment info. If the manager reports that the vendor and solution are not registered yet,
 * it registers them first.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.WizardSteps;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class RegisterStage : DeployStage
    {
        private readonly string _machinePropId;

        public RegisterStage(StageCommonContext context, string machinePropId) : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Properties.Resources.RegisterStage;
        }

        protected override DeployProcess.StageResult WaitChanges()
        {
            // The machine reference must already be in the shared context under the id given to
            // the constructor, so an earlier stage has to store it. Its Value is the id that
            // RegisterSvm receives.
            var svmId = Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);
            var parameters = Context.DeployInfo;

            var vShieldManager = parameters.VShieldManager;
            Invariant.IsNotNull(vShieldManager, "vShieldManager");

            if (!vShieldManager.IsVendorAndSolutionRegistered)
            {
                vShieldManager.RegisterVendorAndSolution(true);
            }

            Program.Log.WriteMessage(
                string.Format("Registering SVM {0} VMware vShield Manager", svmId.Value),
                TraceLevel.Debug);
            parameters.VShieldManager.RegisterSvm(svmId.Value);

            return StageResult.Successful();
        }
    }
}
