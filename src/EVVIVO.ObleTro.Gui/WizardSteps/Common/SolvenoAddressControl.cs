/*
 * Wizard step that asks for the security center IP address, checks it with Utils.CheckIp and, when
 * it is valid, stores it in the shared NagentConfig. Navigation flags are raised again when the
 * step is shown and on each edit, with the second flag false until the text is edited and true
 * after. Errors appear in the panel that the designer code builds.
 */
using System;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Common {
    public partial class SolvenoAddressControl : WizardStepControl {
        public SolvenoAddressControl(StepsCommunicationObject communication, WizardStepControl previousStep, WizardStepControl nextStep)
            : base(communication, previousStep) {

            InitializeComponent();
            NextStep = nextStep;
        }

        public override string Instructions {
            get { return Properties.Resources.SolvenoAddressControlSubheader; }
        }

        public override bool HandleInput() {
            string ipAddress = _solvenoAddressTextBox.Text;

            // On invalid text the step shows an error, sets the second navigation flag back to
            // false and leaves NagentConfig unchanged.
            if (!Utils.CheckIp(ipAddress)) {
                RaiseNavigationEvent(true, false, true);
                DisplayError(Properties.Messages.IncorrectIpValue);
                return false;
            }

            CommunicationObject.NagentConfig.SecurityCenterIp = ipAddress;

            return true;
        }

        protected override System.Windows.Forms.TableLayoutPanel ErrorPanel {
            get {
                return this._errorPanel;
            }
        }

        protected override void OnParentChanged(EventArgs e) {
            base.OnParentChanged(e);

            // Removal from a parent needs no reset; only showing the step clears old errors and
            // resets navigation.
            if (Parent == null) {
                return;
            }
            
            ClearErrors();
            RaiseNavigationEvent(true, false, true);
        }

        /// <summary>
        /// Any edit clears a shown error and sets the second navigation flag to true until
        /// HandleInput checks the text again.
        /// </summary>
        private void InputChanged(object sender, EventArgs e) {
            RaiseNavigationEvent(true, true, true);
            ClearErrors();
        }
    }
}
