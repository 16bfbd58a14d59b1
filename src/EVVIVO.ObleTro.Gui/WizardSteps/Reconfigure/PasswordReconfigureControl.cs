/*
 * Lets the user keep the current password or enter a new one, checked against a confirmation
 * field, and stores the result in the shared Passwords config before choosing the next step. The
 * designer wires the text boxes, the change option and ParentChanged to handlers that hide the
 * error panel, so a stale error does not outlive an edit or a return to this step.
 */
using System;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    // Choose whether to keep the current password or to set a new one
    public partial class PasswordReconfigureControl : WizardStepControl
    {
        public override string Instructions
        {
            get { return Resources.ReconfigurePassword; }
        }

        public PasswordReconfigureControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            // Default next step; every call to HandleInput that returns true replaces it.
            NextStep = new DeployProcessControl(CommunicationObject, this);
        }

        public override bool HandleInput()
        {
            if (CommunicationObject.Passwords == null)
            {
                CommunicationObject.Passwords = new PasswordsConfig();
            }

            // Cleared on each call, so a password entered on an earlier pass is dropped if the
            // user now keeps the current one.
            CommunicationObject.Passwords.NewKlconfigPassword = null;

            if (_changeChoice.Checked)
            {
                if (!CheckInput())
                {
                    // After a failed check the second flag is false; the input handlers raise the
                    // event again with all flags true once the user edits.
                    RaiseNavigationEvent(true, false, true);
                    return false;
                }

                _errorPanel.Visible = false;
                CommunicationObject.Passwords.NewKlconfigPassword = _passwordInput.Text;
            }

            // With no VCenterConfig and no new password the next step is NoParametersControl; in
            // every other case it is ReadyToReconfigureControl.
            if (CommunicationObject.VCenterConfig == null)
            {
                var passwords = CommunicationObject.Passwords;
                if (passwords == null || string.IsNullOrEmpty(passwords.NewKlconfigPassword))
                {
                    NextStep = new NoParametersControl(this);
                    return true;
                }
            }
            NextStep = new ReadyToReconfigureControl(CommunicationObject, this);
            return true;
        }

        private bool CheckInput()
        {
            // Emptiness is checked first, so an empty password reports PasswordNotSpecified even
            // when the confirmation differs. "abc" against "abd" fails the second check.
            if (string.IsNullOrEmpty(_passwordInput.Text))
            {
                _errorPanel.Visible = true;
                _errorMessage.Text = Messages.PasswordNotSpecified;
                _passwordInput.Focus();
                return false;
            }

            if (_passwordInput.Text != _confirmInput.Text)
            {
                _errorPanel.Visible = true;
                _errorMessage.Text = Messages.PasswordsMismatch;
                _passwordInput.Focus();
                return false;
            }

            return true;
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            _errorPanel.Visible = false;
        }

        private void ChangeChoiceCheckedChanged(object sender, EventArgs e)
        {
            _errorPanel.Visible = false;
            _passwordPanel.Enabled = _changeChoice.Checked;
            RaiseNavigationEvent(true, true, true);
        }

        private void PasswordsTextChanged(object sender, EventArgs e)
        {
            _errorPanel.Visible = false;
            RaiseNavigationEvent(true, true, true);
        }
    }
}
