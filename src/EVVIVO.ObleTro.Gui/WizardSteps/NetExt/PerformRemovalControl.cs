/*
 * Wizard step that unregisters from the service insertion manager held in the shared communication
 * object. The base class runs the work through its default asynchronous execution, and
 * OnDoWorkCore does the unregister with no catch of its own.
 */
using System.ComponentModel;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt {
    public sealed class PerformRemovalControl : PerformActionControl {
        public PerformRemovalControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep) {

            // Tells the base class to use its own execute logic, which ends up calling
            // OnDoWorkCore.
            UseDefaultExecuteAsyncImplementation = true;
        }

        public override string Instructions {
            get { return Properties.Resources.PerformRemovalSubheader; }
        }

        protected override void OnDoWorkCore(object sender, DoWorkEventArgs e) {
            VShieldApi.NetExt.NorvevelServiceInsertionManager serviceInsertionManager = CommunicationObject.ServiceInsertionManager;
            serviceInsertionManager.Unregister();
        }

        protected override string GetSummaryPromptText() {
            return Properties.Messages.PerformRemovalSummary;
        }
    }
}
