/*
 * Wizard step that takes the vShield Manager address and credentials, checks them in the
 * background, and hands a ready client to later steps. HandleInput parses the three text boxes
 * into the address, user and password fields. ExecuteAsync must come after it, because the worker
 * reads only those fields. The worker validates the server certificate, checks the Endpoint
 * license when required, and checks whether each deploy host reports the Endpoint module; missing
 * items become warnings, not errors. A rejected certificate cancels the step, while an exception,
 * including a failed write-access check, shows an error instead.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Text;
    using System.Threading;
    using Certificates;
    using EVVIVO.ObleTro.Common;
    using Logging;
    using VShieldApi;
    using EVVIVO.ObleTro.Gui.Properties;
    using System.Windows.Forms;

    public class VShieldConfigControl : WizardStepControl
    {
        /// <summary>
        /// A license counts as the Endpoint license if its name or its edition key matches.
        /// </summary>
        private const string VShieldEndpoint = "VMware vShield Endpoint";
        private const string VShieldEdition = "vshield.endpoint";

        private readonly PromptUserCertificateValidator _certificateValidator;
        private Uri _serverAddress;
        private string _userName;
        private string _password;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel _layoutPanel;
        private System.Windows.Forms.Label _headerLabel;
        private System.Windows.Forms.Label _ipLabel;
        private System.Windows.Forms.Label _loginLabel;
        private System.Windows.Forms.Label _passwordLabel;
        private System.Windows.Forms.TableLayoutPanel _errorPanel;
        private System.Windows.Forms.PictureBox _errorPicture;
        private System.Windows.Forms.Label _errorMessage;
        private System.Windows.Forms.TextBox _ipInput;
        private System.Windows.Forms.TextBox _loginInput;
        private System.Windows.Forms.TextBox _passwordInput;
        private System.ComponentModel.BackgroundWorker _backgroundWorker;

        public VShieldConfigControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            // The next step is built now, with this control as its previous step.
            NextStep = new NorvevelConfigControl(CommunicationObject, this);

            // This is given the SynchronizationContext of the thread that constructs the control.
            // Validate is later called from BackgroundWorkerDoWork on a worker thread.
            _certificateValidator = new PromptUserCertificateValidator(SynchronizationContext.Current);

            if (CommunicationObject.Action == WizardAction.Update)
            {
                _headerLabel.Text = Messages.Update_VShieldPrompt;
            }
        }

        public override string Instructions
        {
            get { return Resources.vShieldConnection; }
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        public override bool HandleInput()
        {
            string error = string.Empty;

            if (!Utils.ExtractHttpsServerCreds(_ipInput, _loginInput, _passwordInput,
                ref _serverAddress, ref _userName, ref _password, ref error, true))
            {
                RaiseNavigationEvent(back: true, next: false, cancel: true);
                DisplayError(error);
                return false;
            }

            ClearErrors();

            var message = string.Format("VShieldManager: IP={0}", _ipInput.Text);
            // Only the address is logged, never the credentials.
            Program.Log.WriteMessage(message, Logging.TraceLevel.Debug);

            return true;
        }

        public override void ExecuteAsync()
        {
            RaiseLongLoadStarted();

            // Back and Next stay disabled until BackgroundWorkerCompleted enables them again, so
            // the step cannot be left while the worker runs.
            RaiseNavigationEvent(back: false, next: false, cancel: true);
            _backgroundWorker.RunWorkerAsync();
        }

        private static bool CheckEndpointInstalled(VShieldManagerClient client, VimApi.ManagedObjectReference host)
        {
            try
            {
                // Any exception counts as "not installed", so the host is listed as missing
                // instead of failing the step.
                return client.IsEndpointInstalled(host.Value);
            }
            catch (Exception ex)
            {
                Program.Log.WriteException(ex);
                return false;
            }
        }

        private bool CheckVShieldLicense()
        {
            try
            {
                var service = (VimApi.VimService)CommunicationObject.VCenter.Service;
                var serviceContent = CommunicationObject.VCenter.ServiceContent;
                var licenseInteraction = new LicenseManagerInteraction(service, serviceContent);
                var licenses = licenseInteraction.GetLicenses();

                // One matching license is enough. A failure to read the licenses is logged and
                // counted as no license, which only adds a warning.
                return licenses
                    .Any(li => li.name == VShieldEndpoint || li.editionKey == VShieldEdition);
            }
            catch (Exception ex)
            {
                Program.Log.WriteException(ex);
                return false;
            }
        }

        private void InputChanged(object sender, EventArgs e)
        {
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;

            // Editing any field clears the shown error and enables Next again, so the input can be
            // submitted once more.
            RaiseNavigationEvent(back: true, next: true, cancel: true);
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            // This also fires when the control is removed from its parent, and nothing is reset in
            // that case.
            if (Parent == null)
            {
                return;
            }

            // When a debugger is attached, the three fields are filled with fixed sample values.
            if (Debugger.IsAttached)
            {
                _ipInput.Text = "10.65.80.32";
                _loginInput.Text = "admin";
                _passwordInput.Text = "default";
            }

            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;
        }

        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the worker thread's UI culture to Program.Language, so the Messages texts built
            // here match the chosen language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            // A rejected certificate cancels the work. BackgroundWorkerCompleted then enables
            // navigation again without raising the complete event.
            if (!_certificateValidator.Validate(_serverAddress, this))
            {
                e.Cancel = true;
                return;
            }

            var client = CreateVShieldManagerHelper();

            var warnings = new List<string>();

            var isLicenseCheckRequired = IsLicenseCheckRequired(_serverAddress, _userName, _password);

            if (isLicenseCheckRequired &&
                !CheckVShieldLicense())
            {
                warnings.Add(Messages.VShieldEndpoindLicenseMissing);
            }

            // The header text seeds the builder, and each host without the module adds one
            // indented line, so two missing hosts add two lines.
            var sb = new StringBuilder(Messages.VShieldModulesMissing);

            foreach (var host in CommunicationObject.DeployParameters.Keys)
            {
                var param = CommunicationObject.DeployParameters[host];
                var moref = param.Host.ServerObjectReference;
                var installed = CheckEndpointInstalled(client.Client, moref);
                if (!installed)
                {
                    sb.AppendFormat("{0}    {1}", Environment.NewLine, host);
                }
            }

            // If the length still equals the header's length, no host was added, so no module
            // warning is produced.
            if (sb.Length != Messages.VShieldModulesMissing.Length)
            {
                warnings.Add(sb.ToString());
            }

            // This is set before the write-access check. If that check throws,
            // BackgroundWorkerCompleted takes the error path and these warnings go unused.
            e.Result = warnings;

            if (!client.CheckWriteAccess())
            {
                throw new VCenterException(Messages.NotEnoughPrivileges);
            }

            // The client is stored only after the certificate was accepted and write access was
            // confirmed.
            CommunicationObject.VShieldManager = client;
        }

        private void BackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RaiseLongLoadEnded();

            // Exceptions from DoWork arrive here as e.Error. Next stays disabled, and the error is
            // both shown and reported.
            if (e.Error != null)
            {
                RaiseNavigationEvent(back: true, next: false, cancel: true);
                DisplayError(e.Error);
                RaiseErrorEvent(e.Error);
                return;
            }

            RaiseNavigationEvent(back: true, next: true, cancel: true);

            // e.Result is read only for a run that was not cancelled, because BackgroundWorker
            // throws when Result is read after a cancellation.
            if (!e.Cancelled)
            {
                RaiseCompleteEvent((IList<string>)e.Result);
            }
        }

        private VShieldManagerHelper CreateVShieldManagerHelper()
        {
            // A new helper is built on each run from the fields HandleInput filled, with vendor
            // and solution data from VShieldConfig. An unparsable VShieldConfig.LocationIP makes
            // IPAddress.Parse throw into e.Error.
            return new VShieldManagerHelper(_serverAddress, _userName, _password)
            {
                Vendor = new VendorInfo
                {
                    Id = VShieldConfig.VendorId,
                    Title = VShieldConfig.VendorTitle,
                    Description = VShieldConfig.VendorDescription
                },
                Solution = new SolutionInfo
                {
                    Id = "SOLUTION_ID_PLACEHOLDER",
                    Title = VShieldConfig.SolutionTitle,
                    Description = VShieldConfig.SolutionDescription,
                    Location = new IPEndPoint(IPAddress.Parse(VShieldConfig.LocationIP), VShieldConfig.LocationPort)
                }
            };
        }

        private static bool IsLicenseCheckRequired(Uri address, string userName, string password)
        {
            // Only the host and port are taken from the address and passed along with the
            // credentials.
            return VShieldUtil.IsLicenseCheckRequired(address.Host, address.Port, userName, password);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Освободить все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Требуемый метод для поддержки конструктора — не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(VShieldConfigControl));
            this._backgroundWorker = new BackgroundWorker();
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
            this._layoutPanel.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _backgroundWorker
            // 
            this._backgroundWorker.DoWork += new DoWorkEventHandler(this.BackgroundWorkerDoWork);
            this._backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.BackgroundWorkerCompleted);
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
            this._errorPicture.Image = Resources.IconWarning;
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
            this._ipInput.TextChanged += new EventHandler(this.InputChanged);
            // 
            // _loginInput
            // 
            resources.ApplyResources(this._loginInput, "_loginInput");
            this._loginInput.Name = "_loginInput";
            this._loginInput.TextChanged += new EventHandler(this.InputChanged);
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new EventHandler(this.InputChanged);
            // 
            // VShieldConfigControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this._layoutPanel);
            this.Name = "VShieldConfigControl";
            this.ParentChanged += new EventHandler(this.ControlParentChanged);
            this._layoutPanel.ResumeLayout(false);
            this._layoutPanel.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
