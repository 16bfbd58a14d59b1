/*
 * Final deploy stage that destroys the host's virtual machine through a vCenter task and waits for
 * it. It returns DoneStage on success, or ErrorStage when waiting fails with a VCenterException.
 */
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;
using VimApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal class RemovingStage : DeployStage
    {
        public RemovingStage(StepsCommunicationObject communication, string host)
            : base(communication, host) { }

        public override string StageDescription
        {
            get { return Properties.Resources.RemovingStage; }
        }

        public override DeployStage WaitChanges()
        {
            VmTasks taskClient = DeployInfo.MachineManager;

            VirtualMachine info = DeployInfo.MachineChanges[Host];
            // Starting the task sits outside the try, so an exception from StartDestroy leaves
            // this method instead of producing an ErrorStage.
            ManagedObjectReference task = taskClient.StartDestroy(info.ServerObject);


            try
            {
                taskClient.WaitTaskFinished(task);
                return new DoneStage();
            }
            catch (VCenterException ve)
            {
                return new ErrorStage { ExceptionOccured = ve };
            }
        }
    }
}
