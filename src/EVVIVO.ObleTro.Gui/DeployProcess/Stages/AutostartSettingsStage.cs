/*
 * Runs the deploy stage that turns on autostart for one virtual machine on its host. WaitChanges
 * reads the VM reference from the shared stage context under the property id given at
 * construction. It builds an AutostartConfigurator from the vCenter service connection and passes
 * it the server reference of the host the user picked together with that VM reference.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;
using EVVIVO.ObleTro.MachineConfiguration;
using Resources = EVVIVO.ObleTro.Gui.Properties.Resources;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Stages
{
    internal sealed class AutostartSettingsStage : DeployStage
    {
        private readonly string _machinePropId;

        public AutostartSettingsStage(StageCommonContext context, string machinePropId)
            : base(context)
        {
            Invariant.IsValidString(machinePropId, "machinePropId");
            _machinePropId = machinePropId;
        }

        protected override string GetDescription()
        {
            return Resources.AutostartSettingsStage;
        }

        protected override StageResult WaitChanges()
        {
            // This reads the value stored in the context under _machinePropId, so whatever stores
            // that property has to run before this stage.
            VimApi.ManagedObjectReference vmRef =
                    Context.GetProperty<VimApi.ManagedObjectReference>(_machinePropId);

            var mngr = new AutostartConfigurator(
                            Context.DeployInfo.VCenter.Service,
                            Context.DeployInfo.VCenter.ServiceContent);

            UserInputParams userInputParams = Context.GetUserInputParams();
            VimApi.ManagedObjectReference server = userInputParams.Host.ServerObjectReference;

            mngr.ConfigureVmAutostart(server, vmRef);

            // Success is returned only after ConfigureVmAutostart comes back; an exception from it
            // leaves the method with no result.
            return StageResult.Successful();
        }
    }
}
