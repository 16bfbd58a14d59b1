/*
 * Asks for the password of existing Klconfig files as a wizard step and stores it in the shared
 * communication object for later steps. The constructor builds the UI and chains to a
 * ReconfigureNorvevelControl whose previous step is this step's own previous step, not this
 * control. An empty password shows the error panel and disables Next. Any edit hides the error and
 * re-enables Next, and a parent change hides a stale error.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    /// <summary>
    /// Wizard step for getting password for accessing existing Klconfig fiels.
    /// </summary>
    public class KlconfigConnectControl : WizardStepControl
    {
        #region Instructions Text

        /// <summary>
        /// Instructions text is hint for a user about what he should do
        /// </summary>
        public override String Instructions
        {
            get { return Resources.KlconfigConnect; }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="communication">Steps communication object.</param>
        /// <param name="previousStep">Reference to the previous step.</param>
        public KlconfigConnectControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            NextStep = new ReconfigureNorvevelControl(CommunicationObject, previousStep);
        }

        /// <summary>
        /// Handles user input.
        /// </summary>
        /// <returns>If true, user input is correct, otherwise returns false.</returns>
        public override Boolean HandleInput()
        {
            // Only null or empty text is rejected; a password of spaces is accepted as typed.
            if (String.IsNullOrEmpty(_passwordInput.Text))
            {
                _errorMessage.Text = Messages.PasswordNotSpecified;
                _errorPanel.Visible = true;

                // Next stays disabled until PasswordInputTextChanged re-enables it on the next
                // edit.
                RaiseNavigationEvent(true, false);

                return false;
            }

            // The passwords object is created only when absent, so values set by other steps are
            // kept.
            if (CommunicationObject.Passwords == null)
            {
                CommunicationObject.Passwords = new Deploy.SvmConfiguration.PasswordsConfig();
            }

            CommunicationObject.Passwords.CurrentKlconfigPassword = _passwordInput.Text;

            return true;
        }

        /// <summary>
        /// ParentChanged also fires when the step is removed from its parent, and the error panel
        /// is hidden in both cases.
        /// </summary>
        private void ControlParentChanged(Object sender, EventArgs e)
        {
            _errorPanel.Visible = false;
        }

        private void PasswordInputTextChanged(Object sender, EventArgs e)
        {
            _errorPanel.Visible = false;

            // Next is re-enabled even if the edit leaves the box empty; HandleInput rejects that
            // case again.
            RaiseNavigationEvent(true, true);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">True if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(Boolean disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(KlconfigConnectControl));
            _layotPanel = new TableLayoutPanel();
            _header = new Label();
            _klconfigCaption = new Label();
            _passwordInput = new TextBox();
            _errorPanel = new TableLayoutPanel();
            _errorPicture = new PictureBox();
            _errorMessage = new Label();
            _layotPanel.SuspendLayout();
            _errorPanel.SuspendLayout();
            ((ISupportInitialize)_errorPicture).BeginInit();
            SuspendLayout();

            resources.ApplyResources(_layotPanel, "_layotPanel");
            _layotPanel.Controls.Add(_header, 0, 0);
            _layotPanel.Controls.Add(_klconfigCaption, 0, 1);
            _layotPanel.Controls.Add(_passwordInput, 1, 1);
            _layotPanel.Controls.Add(_errorPanel, 1, 2);
            _layotPanel.Name = "_layotPanel";

            resources.ApplyResources(_header, "_header");
            _layotPanel.SetColumnSpan(_header, 2);
            _header.Name = "_header";

            resources.ApplyResources(_klconfigCaption, "_klconfigCaption");
            _klconfigCaption.Name = "_klconfigCaption";

            resources.ApplyResources(_passwordInput, "_passwordInput");
            _passwordInput.Name = "_passwordInput";
            _passwordInput.TextChanged += PasswordInputTextChanged;

            resources.ApplyResources(_errorPanel, "_errorPanel");
            _errorPanel.Controls.Add(_errorPicture, 0, 0);
            _errorPanel.Controls.Add(_errorMessage, 1, 0);
            _errorPanel.Name = "_errorPanel";

            _errorPicture.Image = Resources.IconWarning;
            resources.ApplyResources(_errorPicture, "_errorPicture");
            _errorPicture.Name = "_errorPicture";
            _errorPicture.TabStop = false;

            resources.ApplyResources(_errorMessage, "_errorMessage");
            _errorMessage.Name = "_errorMessage";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_layotPanel);
            Name = "KlconfigConnectControl";
            ParentChanged += ControlParentChanged;

            _layotPanel.ResumeLayout(false);
            _layotPanel.PerformLayout();
            _errorPanel.ResumeLayout(false);
            _errorPanel.PerformLayout();
            ((ISupportInitialize)_errorPicture).EndInit();
            ResumeLayout(false);
        }

        private IContainer components;
        private TableLayoutPanel _layotPanel;
        private Label _header;
        private Label _klconfigCaption;
        private TextBox _passwordInput;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;
    }
}
