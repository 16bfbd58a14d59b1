/*
 * Base of the deploy state machine. Each WaitChanges call does or waits for work and returns the
 * next stage, or returns itself to be called again. Stages built without deploy info are finish
 * stages.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    internal abstract class DeployStage
    {
        protected DeployStage()
        {
            IsFinishStage = true;
        }

        protected DeployStage(StepsCommunicationObject deployInfo, string hostIP)
        {
            IsFinishStage = false;
            DeployInfo = deployInfo;
            Host = hostIP;
        }

        public abstract string StageDescription { get; }

        public abstract DeployStage WaitChanges();

        protected StepsCommunicationObject DeployInfo { get; set; }

        protected string Host { get; set; }

        public bool IsFinishStage { get; private set; }
    }
}
