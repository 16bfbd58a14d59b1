/*
 * Asks which kind of protection to work with and routes the wizard. Endpoint leads to
 * SelectActionControl and network to SelectNetExtActionControl. The SVM list option sets the
 * shared action to ViewSvmList before going to ConnectControl. Each choice is logged at debug
 * level. The header is set on attach, and on detach it switches to the SVM versions header when
 * that action was chosen.
 */
using System;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using TraceLevel = EVVIVO.ObleTro.Gui.Logging.TraceLevel;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    // Choose what to do?
    public partial class ProtectionTypeControl : WizardStepControl
    {
        /// <summary>
        /// Help topic identifier passed to Program.ShowHelp when the trademarks link is clicked.
        /// </summary>
        private const int _tradeMarksHelpId = 94242;

        public ProtectionTypeControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
        }

        #region WizardStepControl members

        public override string Instructions
        {
            get { return Resources.ProtectionTypeSubheader; }
        }

        public override bool HandleInput()
        {
            // The designer checks the endpoint option, so the exception is reached only if all
            // three are unchecked.
            if (_endpointProtection.Checked)
            {
                Program.Log.WriteMessage(@"Protection type: Endpoint", TraceLevel.Debug);
                NextStep = new SelectActionControl(CommunicationObject, this);
            }
            else if (_networkProtection.Checked)
            {
                Program.Log.WriteMessage(@"Protection type: Network", TraceLevel.Debug);
                NextStep = new SelectNetExtActionControl(CommunicationObject, this);
            }
            else if (_svmVersionsList.Checked)
            {
                Program.Log.WriteMessage(@"Protection type: view SVM list", TraceLevel.Debug);
                // Only this branch writes the action; the other two leave
                // CommunicationObject.Action as it is.
                CommunicationObject.Action = WizardAction.ViewSvmList;
                NextStep = new ConnectControl(CommunicationObject, this);
            }
            else
            {
                throw new InvalidOperationException("Unexpected state.");
            }

            return true;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            if (Parent != null)
            {
                CommunicationObject.ChangeWizardHeader(Resources.ProtectionTypeWizardHeader);
            }
            else
            {
                // On detach with any other action the header is left unchanged.
                if (CommunicationObject.Action == WizardAction.ViewSvmList)
                {
                    CommunicationObject.ChangeWizardHeader(Resources.SvmVersionsWizardHeader);
                }
            }
        }

        #endregion

        #region Internal implementation

        private void tradeMarksLinkLabel_LinkClicked(object sender,
            LinkLabelLinkClickedEventArgs e)
        {
            Program.ShowHelp(this, _tradeMarksHelpId);
        }

        #endregion
    }
}
