/*
 * Shows the repair warning and creates the repair step as its next step, passing on the shared
 * communication object with itself as the previous step.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class RepairWarningControl : WizardStepControl
    {
        public RepairWarningControl(StepsCommunicationObject obj, WizardStepControl prevStep)
            : base(obj, prevStep)
        {
            InitializeComponent();

            NextStep = new RepairStepControl(CommunicationObject, this);
        }

        public override string Instructions
        {
            get { return Properties.Resources.Repair_RepairWarningStep; }
        }
    }
}
