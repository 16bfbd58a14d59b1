/*
 * Configures autostart for the deployed machine on one host, then hands off to the DRS stage. The
 * host's deploy parameters, keyed by Host, give the host reference and the machine name. The
 * machine is found by that name on the host, its autostart is set, and its reference is passed to
 * DrsDisableStage.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.MachineConfiguration;
using VimApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class AutostartSettingsStage : DeployStage
    {
        public AutostartSettingsStage(StepsCommunicationObject deployInfo, string host)
            : base(deployInfo, host)
        {
        }

        public override string StageDescription
        {
            get { return Properties.Resources.AutostartSettingsStage; }
        }

        public override DeployStage WaitChanges()
        {
            var autostartConfigurator = new AutostartConfigurator(DeployInfo.VCenter.Service, DeployInfo.VCenter.ServiceContent);
            UserInputParams currentMachineData = DeployInfo.DeployParameters[Host];
            ManagedObjectReference hostMoRef = currentMachineData.Host.ServerObjectReference;

            ManagedObjectReference vmMoref = DeployInfo.MachineManager.FindMachine(hostMoRef, currentMachineData.SvmName);

            autostartConfigurator.ConfigureVmAutostart(hostMoRef, vmMoref);

            return new DrsDisableStage(DeployInfo, Host, vmMoref);
        }
    }
}
