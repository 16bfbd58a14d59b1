/*
 * Wizard step that collects the vShield Manager address, login and password, then checks them as
 * background work. On Next, HandleInput parses the three text boxes into fields. OnDoWorkCore then
 * validates the server certificate and builds a VShieldManagerHelper and a service insertion
 * manager. It returns an error text as the result if service insertion is not supported.
 * Subclasses hook in through DoAdditionalWork before both managers are published to the shared
 * communication object. OnWorkerCompletedSuccessfully treats any non-null result as an error
 * message to display.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Certificates;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    /// <summary>
    /// Common logic of vShield Manager configuration form.
    /// </summary>
    public class VShieldNetExtControl : WizardStepControl
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Root panel that is used for layout of the main part of the wizard step.
        /// 
        /// Including header, descriptions and input fields.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel _mainTableLayout;

        private System.Windows.Forms.Label _ipLabel;

        private System.Windows.Forms.Label _loginLabel;
        
        private System.Windows.Forms.Label _passwordLabel;
        
        private System.Windows.Forms.TextBox _ipInput;
        
        private System.Windows.Forms.TextBox _loginInput;
        
        private System.Windows.Forms.TextBox _passwordInput;

        private System.Windows.Forms.Label _headerLabel;

        /// <summary>
        /// Panel holding the warning icon and message; the ErrorPanel override hands it to the base
        /// class.
        /// </summary>
        private System.Windows.Forms.TableLayoutPanel _errorPanel;

        private System.Windows.Forms.PictureBox _errorPicture;

        private System.Windows.Forms.Label _errorMessage;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Standard designer dispose of components; the base class then disposes its own
            // resources.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VShieldNetExtControl));
            this._mainTableLayout = new System.Windows.Forms.TableLayoutPanel();
            this._headerLabel = new System.Windows.Forms.Label();
            this._ipLabel = new System.Windows.Forms.Label();
            this._loginLabel = new System.Windows.Forms.Label();
            this._passwordLabel = new System.Windows.Forms.Label();
            this._ipInput = new System.Windows.Forms.TextBox();
            this._loginInput = new System.Windows.Forms.TextBox();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._mainTableLayout.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainTableLayout
            // 
            resources.ApplyResources(this._mainTableLayout, "_mainTableLayout");
            this._mainTableLayout.Controls.Add(this._headerLabel, 0, 0);
            this._mainTableLayout.Controls.Add(this._ipLabel, 0, 1);
            this._mainTableLayout.Controls.Add(this._loginLabel, 0, 2);
            this._mainTableLayout.Controls.Add(this._passwordLabel, 0, 3);
            this._mainTableLayout.Controls.Add(this._ipInput, 1, 1);
            this._mainTableLayout.Controls.Add(this._loginInput, 1, 2);
            this._mainTableLayout.Controls.Add(this._passwordInput, 1, 3);
            this._mainTableLayout.Controls.Add(this._errorPanel, 1, 4);
            this._mainTableLayout.Name = "_mainTableLayout";
            // 
            // _headerLabel
            // 
            this._mainTableLayout.SetColumnSpan(this._headerLabel, 2);
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._headerLabel.Name = "_headerLabel";
            // 
            // _ipLabel
            // 
            resources.ApplyResources(this._ipLabel, "_ipLabel");
            this._ipLabel.Name = "_ipLabel";
            // 
            // _loginLabel
            // 
            resources.ApplyResources(this._loginLabel, "_loginLabel");
            this._loginLabel.Name = "_loginLabel";
            // 
            // _passwordLabel
            // 
            resources.ApplyResources(this._passwordLabel, "_passwordLabel");
            this._passwordLabel.Name = "_passwordLabel";
            // 
            // _ipInput
            // 
            resources.ApplyResources(this._ipInput, "_ipInput");
            this._ipInput.Name = "_ipInput";
            this._ipInput.TextChanged += new System.EventHandler(this.InputChanged);
            // 
            // _loginInput
            // 
            resources.ApplyResources(this._loginInput, "_loginInput");
            this._loginInput.Name = "_loginInput";
            this._loginInput.TextChanged += new System.EventHandler(this.InputChanged);
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.InputChanged);
            // 
            // _errorPanel
            // 
            resources.ApplyResources(this._errorPanel, "_errorPanel");
            this._errorPanel.Controls.Add(this._errorPicture, 0, 0);
            this._errorPanel.Controls.Add(this._errorMessage, 1, 0);
            this._errorPanel.Name = "_errorPanel";
            // 
            // _errorPicture
            // 
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // VShieldNetExtControl
            // 
            this.Controls.Add(this._mainTableLayout);
            this.Name = "VShieldNetExtControl";
            resources.ApplyResources(this, "$this");
            this.ParentChanged += new System.EventHandler(this.OnParentChanged);
            this._mainTableLayout.ResumeLayout(false);
            this._mainTableLayout.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Built with the SynchronizationContext current at construction, so prompts raised while
        /// the certificate is validated in background work can reach the thread that created the
        /// control.
        /// </summary>
        private readonly PromptUserCertificateValidator _certificateValidator;

        /// <summary>
        /// These three are filled by HandleInput through ref parameters and read later by
        /// OnDoWorkCore. They keep the values from the last successful parse.
        /// </summary>
        private Uri _serverAddress;
        private string _userName;
        private string _password;

        /// <summary>
        /// Initializes a new instance of the <see cref="VShieldNetExtControl"/> class.
        /// </summary>
        /// <param name="communication">The communication object.</param>
        /// <param name="previousStep">The previous wizard step.</param>
        public VShieldNetExtControl(StepsCommunicationObject communication, WizardStepControl previousStep) : base(communication, previousStep)
        {
            // Opts into the base class's default asynchronous execution. OnDoWorkCore and
            // OnWorkerCompletedSuccessfully below are the overrides for it.
            UseDefaultExecuteAsyncImplementation = true;

            InitializeComponent();

            _certificateValidator =
                new PromptUserCertificateValidator(SynchronizationContext.Current);
        }

        /// <summary>
        /// Gets text of wizard step instruction.
        /// </summary>
        public override string Instructions
        {
            get { return Resources.vShieldConnection; }
        }

        /// <summary>
        /// Gets the error panel control.
        /// </summary>
        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        /// <summary>
        /// Encapsulates event handling and user interface logic of the wizard step.
        /// 
        /// This method is called when the "Next" button is pressed.
        /// </summary>
        /// <returns>Returns true when the input data is correct and can be saved, false otherwise.</returns>
        public override bool HandleInput()
        {
            string warning = string.Empty;
            // On failure, warning receives the text to show and the method returns false without
            // touching the error state cleared below.
            if (!Utils.ExtractHttpsServerCreds(_ipInput, _loginInput, _passwordInput, ref _serverAddress,
                ref _userName, ref _password, ref warning, true))
            {
                // Raised with the middle flag false, unlike InputChanged's call with all flags
                // true. That call comes again as soon as the user edits any field.
                RaiseNavigationEvent(true, false, true);

                DisplayError(warning);
                return false;
            }

            ClearErrors();

            // Logs the address, but only whether the login and password are empty, never their
            // values.
            Program.Log.WriteMessage(string.Format("VShieldManager: address is '{0}', login is {1}, password is {2}",
                _serverAddress,
                string.IsNullOrWhiteSpace(_userName) ? "EMPTY" : "NOT empty",
                string.IsNullOrEmpty(_password) ? "EMPTY" : "NOT empty"),
            																	TraceLevel.Debug);

            return true;
        }

        protected virtual void DoAdditionalWork(object sender, DoWorkEventArgs e, NorvevelServiceInsertionManager serviceInsertionManager)
        {
        }

        protected override void OnDoWorkCore(object sender, DoWorkEventArgs e)
        {
            // A rejected certificate cancels the work with no result, so neither manager is
            // created or published.
            if (!_certificateValidator.Validate(_serverAddress, this))
            {
                e.Cancel = true;
                return;
            }

            // The helper's constructor turns connection failures into ServiceNotFoundException,
            // InvalidCredentialsException, NetworkErrorException and similar types. These escape
            // this method as the work's error.
            var vshieldManager = new VShieldManagerHelper(_serverAddress, _userName, _password);
            var serviceInsertionManager = new NorvevelServiceInsertionManager(
                _serverAddress.Host, _serverAddress.Port, _userName, _password);

            // On this path a string result carries the failure to OnWorkerCompletedSuccessfully,
            // and the managers are not stored.
            if (!serviceInsertionManager.IsServiceInsertionSupported())
            {
                e.Result = Messages.VShieldDoesNotSupportServiceInsertion;

                return;
            }

            // A subclass may set e.Result here. Both managers are still published afterwards even
            // if it does.
            DoAdditionalWork(sender, e, serviceInsertionManager);

            CommunicationObject.ServiceInsertionManager = serviceInsertionManager;
            CommunicationObject.VShieldManager = vshieldManager;
        }

        protected override bool OnWorkerCompletedSuccessfully(object result)
        {
            // A null result means success; anything else is cast to string and shown as the error.
            if (result != null)
            {
                DisplayError((string) result);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The handler also fires when the control is removed from its parent. That case returns
        /// early, and each time the step is shown its errors are cleared.
        /// </summary>
        private void OnParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            ClearErrors();

            if (System.Diagnostics.Debugger.IsAttached)
            {
                _ipInput.Text = "10.65.80.52";
                _loginInput.Text = "admin";
                _passwordInput.Text = "default";
            }
        }

        private void InputChanged(object sender, EventArgs e)
        {
            // Editing any field clears the shown error and re-enables navigation with all flags
            // true.
            ClearErrors();
            RaiseNavigationEvent(true, true, true);
        }
    }
}
