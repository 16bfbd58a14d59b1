/*
 * One deploy stage that makes sure the host's virtual machine is powered off, then moves on to
 * removing it. It reads the machine's runtime state from vCenter and starts a power-off task only
 * when the machine is not already off. It then blocks until that task finishes, and a vCenter
 * failure while waiting yields an ErrorStage instead of RemovingStage.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;
using VimApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class PoweringOffStage : DeployStage
    {
        public PoweringOffStage(StepsCommunicationObject deployInfo, string host)
            : base(deployInfo, host)
        {
        }

        public override string StageDescription
        {
            get { return Properties.Resources.PoweringOffStage; }
        }

        public override DeployStage WaitChanges()
        {
            VmTasks taskClient = DeployInfo.MachineManager;
            VirtualMachine info = DeployInfo.MachineChanges[Host];


            VmInteraction interaction = new VmInteraction(
                DeployInfo.VCenter.Service,
                DeployInfo.VCenter.ServiceContent,
                info.ServerObject);

            VirtualMachineRuntimeInfo runtimeInfo = interaction.GetRuntimeInfo();

            VmStateChecker stateChecker = new VmStateChecker(runtimeInfo);

            if (stateChecker.GetState() != VmState.PoweredOff)
            {
                ManagedObjectReference powerOffTask = taskClient.StartPowerOff(info.ServerObject);

                try
                {
                    taskClient.WaitTaskFinished(powerOffTask);
                }
                catch (VCenterException ve)
                {
                    // Only VCenterException is turned into an ErrorStage; other exceptions escape
                    // WaitChanges.
                    return new ErrorStage {ExceptionOccured = ve};
                }
            }


            return new RemovingStage(DeployInfo, Host);
        }
    }
}
