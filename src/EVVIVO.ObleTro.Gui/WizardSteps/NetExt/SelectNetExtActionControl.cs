/*
 * Offers a choice between installing and removing a network extension agent. HandleInput turns the
 * checked radio button into the shared wizard action, a new wizard header and the next step,
 * passing this control as that step's previous step. The header is set back to this step's own
 * text whenever the control is placed in a parent.
 */
using System;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.Gui.Properties;
using System.Security.Principal;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    // Choose what to do?
    public partial class SelectNetExtActionControl : WizardStepControl
    {
        public SelectNetExtActionControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
        }

        #region WizardStepControl members

        public override string Instructions
        {
            get { return Resources.SelectNetExtActionSubheader; }
        }

        public override bool HandleInput()
        {
            // The designer checks neither radio button, so if no choice has been made this falls
            // through to the exception below.
            if (_installRadioButton.Checked)
            {
                CommunicationObject.Action = WizardAction.DeployNetExtAgent;
                CommunicationObject.ChangeWizardHeader(Resources.DeployNetExtWizardHeader);
                NextStep = new ConnectControl(CommunicationObject, this);
            }
            else if (_removeRadioButton.Checked)
            {
                CommunicationObject.Action = WizardAction.RemoveNetExtAgent;
                CommunicationObject.ChangeWizardHeader(Resources.RemoveNetExtWizardHeader);
                NextStep = new VShieldNetExtRemovalControl(CommunicationObject, this);
            }
            else
            {
                throw new InvalidOperationException("Unexpected action.");
            }

            return true;
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Parent is null after the control is removed, so the header changes only when it is
            // attached.
            if (Parent != null)
            {
                CommunicationObject.ChangeWizardHeader(Resources.SelectNetExtActionWizardHeader);
            }
        }

        #endregion
    }
}
