/*
 * Collects the manager address and credentials, checks them on a background worker and passes the
 * resulting manager helper to later wizard steps. The call order matters: HandleInput fills the
 * address and credential fields on the UI thread, then ExecuteAsync starts the worker, whose
 * DoWork reads those same fields. The worker validates the certificate, builds the helper and
 * checks write access. RunWorkerCompleted, back on the UI thread, turns the outcome into
 * navigation, error or completion events for the wizard host.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Net;
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Certificates;
using System.Globalization;
using System.Diagnostics;
using EVVIVO.ObleTro.Gui.VShieldApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Removal
{
    /// <summary>
    /// Wizard step that reads the manager address and credentials, then on a worker thread
    /// validates the server certificate and checks write access. Only after both succeed does it
    /// hand the manager helper to later steps.
    /// </summary>
    public class VShieldUnregisterControl : WizardStepControl
    {
        /// <summary>
        /// Holds the UI synchronization context taken in the constructor; DoWork calls Validate
        /// with this control as the second argument.
        /// </summary>
        private readonly PromptUserCertificateValidator _certificateValidator;

        /// <summary>
        /// These three are written by HandleInput and read by DoWork on the worker with no locking,
        /// so they must not change while the worker runs.
        /// </summary>
        private Uri _serverAddress;
        private string _userName;
        private string _password;

        private IContainer components;
        private TableLayoutPanel _layoutPanel;
        private Label _headerLabel;
        private Label _ipLabel;
        private Label _loginLabel;
        private Label _passwordLabel;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;
        private TextBox _ipInput;
        private TextBox _loginInput;
        private TextBox _passwordInput;
        private BackgroundWorker _backgroundWorker;

        public VShieldUnregisterControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            // Unlike a step that picks its successor in HandleInput, this next step is fixed when
            // the control is built.
            NextStep = new RemovalWarningControl(CommunicationObject, this, false);
            // The context is captured here, in the constructor, because DoWork runs on a pool
            // thread where SynchronizationContext.Current is not this UI context.
            _certificateValidator = new PromptUserCertificateValidator(System.Threading.SynchronizationContext.Current);
        }

        #region WizardStepControl members

        public override string Instructions
        {
            get { return Properties.Resources.vShieldConnection; }
        }

        /// <summary>
        /// The base class reaches this step's error panel through this override.
        /// </summary>
        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        /// <summary>
        /// The address and credentials are filled through the ref arguments. On failure the step
        /// stays where it is and shows the parse message instead of moving on.
        /// </summary>
        public override bool HandleInput()
        {
            // The parser returns its message through the ref argument msg, which is then shown if
            // parsing fails.
            string msg = string.Empty;
            var credentialsExtracted = Utils.ExtractHttpsServerCreds(_ipInput, _loginInput, _passwordInput, ref _serverAddress, ref _userName, ref _password, ref msg, true);
            if (!credentialsExtracted)
            {
                // Next stays disabled until any input changes, because InputTextChanged is what
                // enables it again.
                RaiseNavigationEvent(true, false, true);
                DisplayError(msg);
                return false;
            }
            ClearErrors();
            return true;
        }

        #endregion

        #region events handlers

        private void ControlParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is detached; with no parent there is
            // nothing to reset.
            if (this.Parent == null)
            {
                return;
            }

            // The prefill happens only under a debugger; setting Text raises InputTextChanged,
            // which re-enables navigation.
            if (Debugger.IsAttached)
            {
                _ipInput.Text = @"10.65.80.32";
                _loginInput.Text = @"admin";
            }

            // Clearing here removes an error left from an earlier visit each time the step is
            // shown again.
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;
        }

        private void InputTextChanged(object sender, EventArgs e)
        {
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;

            RaiseNavigationEvent(true, true, true);
        }

        public override void ExecuteAsync()
        {
            // Navigation and the long-load notice are updated before the worker starts.
            // RunWorkerAsync throws InvalidOperationException if the worker is still busy.
            RaiseNavigationEvent(false, false, true);
            RaiseLongLoadStarted();
            _backgroundWorker.RunWorkerAsync();
        }

        #endregion

        #region worker thread

        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Pool threads do not take the UI thread's culture, so without this the messages
            // raised here would load in the system language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);
            if (!_certificateValidator.Validate(_serverAddress, this))
            {
                // A rejected certificate cancels without an error. The completion handler then
                // restores navigation but raises no complete event.
                e.Cancel = true;
                return;
            }

            // The solution Id is a fixed literal and the other vendor and solution values come
            // from VShieldConfig. If IPAddress.Parse throws on LocationIP, the exception reaches
            // the completion handler as e.Error, just like the privilege failure.
            var helper = new VShieldManagerHelper(_serverAddress, _userName, _password) 
            {
                Vendor = new VendorInfo() { Id = WizardSteps.Deploy.SvmConfiguration.VShieldConfig.VendorId, Title = WizardSteps.Deploy.SvmConfiguration.VShieldConfig.VendorTitle, Description = WizardSteps.Deploy.SvmConfiguration.VShieldConfig.VendorDescription },
                Solution = new SolutionInfo()
                {
                    Id = "7498071167106809856",
                    Title = WizardSteps.Deploy.SvmConfiguration.VShieldConfig.SolutionTitle,
                    Description = WizardSteps.Deploy.SvmConfiguration.VShieldConfig.SolutionDescription,
                    Location = new IPEndPoint(IPAddress.Parse(WizardSteps.Deploy.SvmConfiguration.VShieldConfig.LocationIP), WizardSteps.Deploy.SvmConfiguration.VShieldConfig.LocationPort)
                }
            };

            if (!helper.CheckWriteAccess())
            {
                // Exceptions thrown in DoWork reach RunWorkerCompleted as e.Error rather than
                // propagating here.
                throw new VCenterException(Properties.Messages.NotEnoughPrivileges);
            }
            
            // This is set only after write access is confirmed, so later steps never receive a
            // helper that failed the check.
            CommunicationObject.VShieldManager = helper;
        }


        private void BackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Error takes priority over Cancelled. Completion is raised only when the worker
            // neither failed nor was cancelled.
            RaiseLongLoadEnded();
            // On error Next stays disabled. On cancel (a rejected certificate) both buttons come
            // back so the user can retry without a complete event.
            if (e.Error != null)
            {
                RaiseNavigationEvent(true, false, true);
                DisplayError(e.Error);
                RaiseErrorEvent(e.Error);
            }
            else
            {
                RaiseNavigationEvent(true, true, true);
                if (!e.Cancelled)
                {
                    // Completion carries an empty argument array; the helper itself travels
                    // through CommunicationObject.
                    RaiseCompleteEvent(new string[0]);
                }
            }
        }

        #endregion

        #region help code

        /// <summary>
        /// The components container is disposed only on an explicit Dispose, not on finalization.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null) { components.Dispose(); }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout with explicit cells: labels in column 0 and inputs in column 1 for
        /// rows 1 to 3, the header spanning both columns, and the error panel in row 4. All three
        /// text boxes share InputTextChanged, and ParentChanged is wired to ControlParentChanged.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VShieldUnregisterControl));
            this._layoutPanel = new TableLayoutPanel();
            this._headerLabel = new Label();
            this._ipLabel = new Label();
            this._loginLabel = new Label();
            this._passwordLabel = new Label();
            this._errorPanel = new TableLayoutPanel();
            this._errorPicture = new PictureBox();
            this._errorMessage = new Label();
            this._ipInput = new TextBox();
            this._loginInput = new TextBox();
            this._passwordInput = new TextBox();
            this._backgroundWorker = new BackgroundWorker();
            this._layoutPanel.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _layoutPanel
            // 
            resources.ApplyResources(this._layoutPanel, "_layoutPanel");
            this._layoutPanel.Controls.Add(this._headerLabel, 0, 0);
            this._layoutPanel.Controls.Add(this._ipLabel, 0, 1);
            this._layoutPanel.Controls.Add(this._loginLabel, 0, 2);
            this._layoutPanel.Controls.Add(this._passwordLabel, 0, 3);
            this._layoutPanel.Controls.Add(this._errorPanel, 1, 4);
            this._layoutPanel.Controls.Add(this._ipInput, 1, 1);
            this._layoutPanel.Controls.Add(this._loginInput, 1, 2);
            this._layoutPanel.Controls.Add(this._passwordInput, 1, 3);
            this._layoutPanel.Name = "_layoutPanel";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(this._headerLabel, "_headerLabel");
            this._layoutPanel.SetColumnSpan(this._headerLabel, 2);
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
            // _ipInput
            // 
            resources.ApplyResources(this._ipInput, "_ipInput");
            this._ipInput.Name = "_ipInput";
            this._ipInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // _loginInput
            // 
            resources.ApplyResources(this._loginInput, "_loginInput");
            this._loginInput.Name = "_loginInput";
            this._loginInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.InputTextChanged);
            // 
            // _backgroundWorker
            // 
            this._backgroundWorker.DoWork += new DoWorkEventHandler(this.BackgroundWorker_DoWork);
            this._backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackgroundWorker_RunWorkerCompleted);
            // 
            // VShieldUnregisterControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._layoutPanel);
            this.Name = "VShieldUnregisterControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._layoutPanel.ResumeLayout(false);
            this._layoutPanel.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
