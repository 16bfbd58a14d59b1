/*
 * Applies changed settings to a machine that is already deployed. It logs in over SSH at the
 * machine's management IP with the current klconfig password, then ends the deploy with DoneStage.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.MachineConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class ReconfigureStage : DeployStage
    {
        public ReconfigureStage(StepsCommunicationObject info, string host)
            : base(info, host)
        {
        }

        public override string StageDescription
        {
            get { return Properties.Resources.ReconfigureStage; }
        }

        public override DeployStage WaitChanges()
        {
            VirtualMachine newMachineState = DeployInfo.MachineChanges[Host];
            var machineInteraction = new VmInteraction(DeployInfo.VCenter.Service, DeployInfo.VCenter.ServiceContent, newMachineState.ServerObject);
            string machineIP = machineInteraction.GetManagementIp();

            using (var configurator = new VmConfigurator(machineIP))
            {
                // Exceptions here and below are not caught, so they leave WaitChanges to the
                // caller instead of producing an ErrorStage.
                configurator.Connect("klconfig", DeployInfo.Passwords.CurrentKlconfigPassword);
                // Each change is optional: vCenter credentials are pushed only when a new config
                // exists, and the klconfig password only when a non-empty new one was entered.
                if (DeployInfo.VCenterConfig != null)
                {
                    VCenterConfig info = DeployInfo.VCenterConfig;
                    configurator.ReconfigureNorvevel(info.Address, info.Login, info.Password);
                }
                if (!string.IsNullOrEmpty(DeployInfo.Passwords.NewKlconfigPassword))
                {
                    PasswordsConfig info = DeployInfo.Passwords;
                    configurator.ConfigureKlconfig(info.NewKlconfigPassword);
                }
            }
            return new DoneStage();
        }
    }
}
