using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;

namespace EVVIVO.ObleTro.Gui
{
    /// <summary>
    /// Main window: hosts one wizard step at a time and drives it through Back, Next and Cancel.
    /// </summary>
    public partial class WizardForm : Form
    {
        private readonly StepsCommunicationObject _communication;
        private WizardStepControl _currentStep;
        private readonly string _nextButtonText;
        private readonly string _cancelButtonText;
        private bool _finished;

        public WizardForm(string scAddress, string sslPort)
        {
            InitializeComponent();
            // The designer captions are kept so that steps without custom texts get the defaults
            // back.
            _nextButtonText = _nextButton.Text;
            _cancelButtonText = _cancelButton.Text;

            Icon = Icon.FromHandle(Resources.InstallerIcon.GetHicon());
            _headerPanel.BackgroundImage = Resources.InstallerGradient;
            _loader.Image = Resources.Loader;
            if (Program.IsBeta)
            {
                Text = Resources.InstallerBetaProductName;
            }

            _communication = new StepsCommunicationObject(header => _headerLabel.Text = header);

            // An absent or malformed /ssl: argument leaves the port at 0, as an absent /srv:
            // leaves the address empty; the steps that need them check them.
            uint port;
            UInt32.TryParse(sslPort, out port);
            _communication.NagentConfig = new NagentConfig { SecurityCenterIp = scAddress, SslPort = port };

            ShowStep(new ProtectionTypeControl(_communication, null));
        }

        /// <summary>
        /// The step shown now.
        /// </summary>
        public WizardStepControl CurrentStep
        {
            get { return _currentStep; }
        }

        private void ShowStep(WizardStepControl step)
        {
            // Detaches the old step so that a step shown again through Back is not subscribed
            // twice, and a hidden step cannot drive the buttons.
            if (_currentStep != null)
            {
                _currentStep.ExecuteComplete -= OnExecuteComplete;
                _currentStep.ExecuteError -= OnExecuteError;
                _currentStep.ChangeNavigationEvent -= OnChangeNavigation;
                _currentStep.LongLoadStartedEvent -= OnLongLoadStarted;
                _currentStep.LongLoadEndedEvent -= OnLongLoadEnded;
                _contentPanel.Controls.Remove(_currentStep);
            }

            _currentStep = step;
            step.ExecuteComplete += OnExecuteComplete;
            step.ExecuteError += OnExecuteError;
            step.ChangeNavigationEvent += OnChangeNavigation;
            step.LongLoadStartedEvent += OnLongLoadStarted;
            step.LongLoadEndedEvent += OnLongLoadEnded;

            _instructionsLabel.Text = step.Instructions;
            _nextButton.Text = step.IsCustomNextButtonTextUsed ? step.GetCustomNextButtonText() : _nextButtonText;
            _cancelButton.Text = step.IsLastStep ? Resources.FinishButtonText : _cancelButtonText;
            // Hides the loader in case the previous step left a long load running.
            _loader.Visible = false;

            // Attaching the step raises its navigation event, which sets the buttons.
            _contentPanel.Controls.Add(step);
            step.Focus();
        }

        private void OnNextClick(object sender, EventArgs e)
        {
            // A false result keeps the user on the step. ExecuteAsync reports back through
            // ExecuteComplete or ExecuteError.
            if (!_currentStep.HandleInput())
            {
                return;
            }

            _currentStep.ExecuteAsync();
        }

        private void OnBackClick(object sender, EventArgs e)
        {
            var previous = _currentStep.PreviousStep;
            // Back skips steps marked SkipOnBack. If none remains, the click does nothing.
            while (previous != null && previous.SkipOnBack)
            {
                previous = previous.PreviousStep;
            }

            if (previous != null)
            {
                ShowStep(previous);
            }
        }

        private void OnCancelClick(object sender, EventArgs e)
        {
            // Closing from the last step counts as finishing, so OnFormClosing asks no
            // confirmation.
            _finished = _currentStep.IsLastStep;
            Close();
        }

        private void OnExecuteComplete(IList<string> warnings)
        {
            var next = _currentStep.NextStep;
            if (next == null)
            {
                // Without a next step, the wizard stays where it is.
                return;
            }

            if (warnings != null && warnings.Count > 0)
            {
                // Warnings insert a page between the current step and the next one.
                next = new WarningsControl(_currentStep, next, warnings);
            }

            ShowStep(next);
        }

        private void OnExecuteError(Exception error)
        {
            // The step shows the error itself; the wizard stays on it so the user can correct the
            // input or go back.
            Program.Log.WriteMessage("Step " + _currentStep.Name + " failed: " + error.Message, TraceLevel.Warning);
        }

        private void OnChangeNavigation(bool back, bool next, bool cancel)
        {
            _backButton.Enabled = back;
            _nextButton.Enabled = next;
            _cancelButton.Enabled = cancel;
        }

        private void OnLongLoadStarted()
        {
            _loader.Visible = true;
            Cursor = Cursors.AppStarting;
        }

        private void OnLongLoadEnded()
        {
            _loader.Visible = false;
            Cursor = Cursors.Default;
        }

        private void OnFormClosing(object sender, FormClosingEventArgs e)
        {
            // Only a user closing before the finish is asked to confirm; closes for other reasons,
            // such as system shutdown, go through.
            if (_finished || e.CloseReason != CloseReason.UserClosing)
            {
                return;
            }

            // "No" is the default button, so pressing Enter keeps the wizard open.
            e.Cancel = MessageBox.Show(this, Messages.InstallerClosingConfirmation, Text,
                MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) != DialogResult.Yes;
        }
    }
}
