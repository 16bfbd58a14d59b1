/*
 * Provides a wizard step where the user chooses whether to prepare the SVM. Choosing to prepare
 * turns on both license migration and AV base updates, and it requires the current klconfig
 * password. When the control gets a parent, it defaults to prepare. If any deploy parameter
 * reports an installed version starting with "1.", it forces don't-prepare and disables both
 * choices. Typing or switching the radio buttons hides the error panel and re-enables navigation.
 * HandleInput writes the choices into the shared communication object.
 */
using System;
using System.Linq;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.Gui.DeployProcess;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
	public partial class MigrateSettingsControl : WizardStepControl
	{
		public override string Instructions
		{
			get { return Properties.Resources.MigrateSettingsHeader; }
		}

		public MigrateSettingsControl(StepsCommunicationObject communication, WizardStepControl previousStep)
			: base(communication, previousStep)
		{
			InitializeComponent();

			bool isUpdateMode = communication.Action == WizardAction.Update;

			// The following step is the removal warning, told whether the wizard action is Update.
			NextStep = new RemovalWarningControl(CommunicationObject, this, isUpdateMode);
		}

		public override bool HandleInput()
		{
			bool prepareSvm = _prepareRadioButton.Checked;

			CommunicationObject.MigrateLicense = prepareSvm;
			CommunicationObject.UpdateAvBases = prepareSvm;

			if (!prepareSvm)
			{
				return true;
			}

			// With an empty password the step shows the error, leaves Next enabled but disables
			// Back, and refuses to advance.
			if (string.IsNullOrEmpty(_passwordInput.Text))
			{
				_errorMessage.Text = Properties.Messages.PasswordNotSpecified;
				_errorPanel.Visible = true;
				RaiseNavigationEvent(
						next: true,
						back: false);
				return false;
			}
			// The object is created only when missing, so password fields already set on an
			// existing one are kept.
			if (CommunicationObject.Passwords == null)
			{
				CommunicationObject.Passwords = new PasswordsConfig();
			}
			CommunicationObject.Passwords.CurrentKlconfigPassword = _passwordInput.Text;

			Program.Log.WriteMessage("UpdateAvBases: " + CommunicationObject.UpdateAvBases + Environment.NewLine
				+ "MigrateLicense: " + CommunicationObject.MigrateLicense + Environment.NewLine, Logging.TraceLevel.Debug);
			
			return true;
		}

		private void ControlParentChanged(object sender, EventArgs e)
		{
			_errorPanel.Visible = false;
			if (Parent == null)
			{
				return;
			}

			// For example, version "1.4" makes this true and disables preparation.
			bool oldSvmInPark = CommunicationObject.DeployParameters.Any(p => p.Value.installedProductVersion.StartsWith("1."));
			
			// The default applies only when neither button is checked, so returning to the step
			// keeps the user's earlier choice.
			if (!_prepareRadioButton.Checked && !_dontPrepareRadioButton.Checked)
			{
				_prepareRadioButton.Checked = true;
			}

			ActiveControl = _prepareRadioButton.Checked ? _passwordInput : null;

			SetFunctionalityDisabled(oldSvmInPark);
		}

		private void InputChanged(object sender, EventArgs e)
		{
			HideErrorPanel();
		}

		private void _dontPrepareRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdatePrepareSvmControls();
		}

		private void _prepareRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			UpdatePrepareSvmControls();
		}

		private void HideErrorPanel()
		{
			_errorPanel.Visible = false;
			RaiseNavigationEvent(
				next: true,
				back: true);
		}

		private void SetFunctionalityDisabled(bool disabled)
		{
			if (disabled)
			{
				// this is needed to skip password check
				_dontPrepareRadioButton.Checked = true;

			}
			_preparationImpossibleWarningPanel.Visible = disabled;
			_prepareRadioButton.Enabled = !disabled;
			_dontPrepareRadioButton.Enabled = !disabled;

			UpdatePrepareSvmControls();
		}

		private void UpdatePrepareSvmControls()
		{
			bool enabled = _prepareRadioButton.Checked;

			_passwordInput.Enabled = enabled;
			_klconfigCaption.Enabled = enabled;
			HideErrorPanel();
		}
	}
}
