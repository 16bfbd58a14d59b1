/*
 * Wizard step that collects an address, login, password, connection target and SSL-error strategy,
 * checks them on a background worker and stores the resulting VCenterConfig in the shared
 * communication object. The constructor picks the next step from the wizard action and fills both
 * drop-downs, and Load selects their defaults. HandleInput validates the fields synchronously,
 * then passes a first config to the worker through DoWorkCoreArgument. OnDoWorkCore either
 * validates the certificate and checks the Viis connection, or logs in to vCenter and checks
 * privileges. OnWorkerCompletedSuccessfully turns that result into an error, warnings or the final
 * stored config.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Gui.Certificates;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.MachineConfiguration;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration
{
    public class NorvevelConfigControl : WizardStepControl
    {
        #region Controls

        private IContainer components;
        private TableLayoutPanel _layoutPanel;
        private Label _headerLabel;
        private Label _adressLabel;
        private Label _loginLabel;
        private Label _passwordLabel;
        private TextBox _loginInput;
        private TextBox _passwordInput;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;
        private ComboBox _connTypeBox;
        private Label _useVimsLabel;
        private TextBox _addressInput;
        private Label _sslErrorsStrategyLabel;
        private ComboBox _sslErrorsStrategyBox;

        #endregion

        #region Properties

        /// <summary>
        /// Parsed form of the address, filled by Utils.ExtractHttpsServerCreds and used as the
        /// vCenter Uri; _enteredServerAddress keeps the raw text for the Viis Uri and the Address
        /// field.
        /// </summary>
        private Uri _serverAddress;
        private string _enteredServerAddress;
        private string _userName;
        private string _password;
        /// <summary>
        /// Stays false until HandleInput reads the target drop-down; Load uses it to choose the
        /// initial selection.
        /// </summary>
        private bool _useVims;
        /// <summary>
        /// Null until a worker result arrives, so the config built in HandleInput carries no
        /// certificate while the one built on completion does.
        /// </summary>
        private CertificateInfo _certificateInfo;
        private PromptUserCertificateValidator _certificateValidator;
        private SslErrorsStartegy _sslErrorsStrategy;

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(NorvevelConfigControl));
            _layoutPanel = new TableLayoutPanel();
            _headerLabel = new Label();
            _adressLabel = new Label();
            _loginLabel = new Label();
            _passwordLabel = new Label();
            _loginInput = new TextBox();
            _passwordInput = new TextBox();
            _errorPanel = new TableLayoutPanel();
            _errorPicture = new PictureBox();
            _errorMessage = new Label();
            _connTypeBox = new ComboBox();
            _useVimsLabel = new Label();
            _addressInput = new TextBox();
            _sslErrorsStrategyLabel = new Label();
            _sslErrorsStrategyBox = new ComboBox();
            _layoutPanel.SuspendLayout();
            _errorPanel.SuspendLayout();
            ((ISupportInitialize)_errorPicture).BeginInit();
            SuspendLayout();
            // 
            // _layoutPanel
            // 
            resources.ApplyResources(_layoutPanel, "_layoutPanel");
            _layoutPanel.Controls.Add(_headerLabel, 0, 0);
            _layoutPanel.Controls.Add(_adressLabel, 0, 2);
            _layoutPanel.Controls.Add(_loginLabel, 0, 3);
            _layoutPanel.Controls.Add(_passwordLabel, 0, 4);
            _layoutPanel.Controls.Add(_loginInput, 1, 3);
            _layoutPanel.Controls.Add(_passwordInput, 1, 4);
            _layoutPanel.Controls.Add(_errorPanel, 1, 6);
            _layoutPanel.Controls.Add(_connTypeBox, 1, 1);
            _layoutPanel.Controls.Add(_useVimsLabel, 0, 1);
            _layoutPanel.Controls.Add(_addressInput, 1, 2);
            _layoutPanel.Controls.Add(_sslErrorsStrategyLabel, 0, 5);
            _layoutPanel.Controls.Add(_sslErrorsStrategyBox, 1, 5);
            _layoutPanel.Name = "_layoutPanel";
            // 
            // _headerLabel
            // 
            resources.ApplyResources(_headerLabel, "_headerLabel");
            _layoutPanel.SetColumnSpan(_headerLabel, 2);
            _headerLabel.Name = "_headerLabel";
            // 
            // _adressLabel
            // 
            resources.ApplyResources(_adressLabel, "_adressLabel");
            _adressLabel.Name = "_adressLabel";
            // 
            // _loginLabel
            // 
            resources.ApplyResources(_loginLabel, "_loginLabel");
            _loginLabel.Name = "_loginLabel";
            // 
            // _passwordLabel
            // 
            resources.ApplyResources(_passwordLabel, "_passwordLabel");
            _passwordLabel.Name = "_passwordLabel";
            // 
            // _loginInput
            // 
            resources.ApplyResources(_loginInput, "_loginInput");
            _loginInput.Name = "_loginInput";
            _loginInput.TextChanged += new EventHandler(InputChanged);
            _loginInput.Enter += new EventHandler(TextBox_Enter);
            // 
            // _passwordInput
            // 
            resources.ApplyResources(_passwordInput, "_passwordInput");
            _passwordInput.Name = "_passwordInput";
            _passwordInput.TextChanged += new EventHandler(InputChanged);
            _passwordInput.Enter += new EventHandler(TextBox_Enter);
            // 
            // _errorPanel
            // 
            resources.ApplyResources(_errorPanel, "_errorPanel");
            _errorPanel.Controls.Add(_errorPicture, 0, 0);
            _errorPanel.Controls.Add(_errorMessage, 1, 0);
            _errorPanel.Name = "_errorPanel";
            // 
            // _errorPicture
            // 
            _errorPicture.Image = Resources.IconWarning;
            resources.ApplyResources(_errorPicture, "_errorPicture");
            _errorPicture.Name = "_errorPicture";
            _errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(_errorMessage, "_errorMessage");
            _errorMessage.Name = "_errorMessage";
            // 
            // _connTypeBox
            // 
            _connTypeBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _connTypeBox.FormattingEnabled = true;
            resources.ApplyResources(_connTypeBox, "_connTypeBox");
            _connTypeBox.Name = "_connTypeBox";
            _connTypeBox.SelectedIndexChanged += new EventHandler(ConnectionTargetTypeChanged);
            // 
            // _useVimsLabel
            // 
            resources.ApplyResources(_useVimsLabel, "_useVimsLabel");
            _useVimsLabel.Name = "_useVimsLabel";
            // 
            // _addressInput
            // 
            resources.ApplyResources(_addressInput, "_addressInput");
            _addressInput.Name = "_addressInput";
            _addressInput.TextChanged += new EventHandler(InputChanged);
            _addressInput.Enter += new EventHandler(TextBox_Enter);
            // 
            // _sslErrorsStrategyLabel
            // 
            resources.ApplyResources(_sslErrorsStrategyLabel, "_sslErrorsStrategyLabel");
            _sslErrorsStrategyLabel.Name = "_sslErrorsStrategyLabel";
            // 
            // _sslErrorsStrategyBox
            // 
            _sslErrorsStrategyBox.DropDownStyle = ComboBoxStyle.DropDownList;
            _sslErrorsStrategyBox.DropDownWidth = 284;
            _sslErrorsStrategyBox.FormattingEnabled = true;
            resources.ApplyResources(_sslErrorsStrategyBox, "_sslErrorsStrategyBox");
            _sslErrorsStrategyBox.Name = "_sslErrorsStrategyBox";
            _sslErrorsStrategyBox.DropDown += new EventHandler(AdjustWidthComboBox_DropDown);
            // 
            // NorvevelConfigControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_layoutPanel);
            Name = "NorvevelConfigControl";
            Load += new EventHandler(ConnectControlLoad);
            ParentChanged += new EventHandler(ControlParentChanged);
            _layoutPanel.ResumeLayout(false);
            _layoutPanel.PerformLayout();
            _errorPanel.ResumeLayout(false);
            ((ISupportInitialize)_errorPicture).EndInit();
            ResumeLayout(false);
        }

        public NorvevelConfigControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            SetNextStep();
            _useVims = false;
            // Captures the constructing thread's SynchronizationContext for the validator, which
            // is later called from OnDoWorkCore.
            _certificateValidator = new PromptUserCertificateValidator(System.Threading.SynchronizationContext.Current);
            // Both lists are filled here, before Load runs, so the First() lookups in Load always
            // find a matching item.
            _connTypeBox.Items.Add(new CbItem<ConnType>(ConnType.ConnToVCenter, Resources.InventorySourceConnectionType_VCenter));
            _connTypeBox.Items.Add(new CbItem<ConnType>(ConnType.ConnToViis, Resources.InventorySourceConnectionType_Viis));
            _sslErrorsStrategyBox.Items.Add(new CbItem<SslErrorsStartegy>(SslErrorsStartegy.StopConnectionAndRaiseMessage, Resources.SslErrorsStrategy_DenyConnectionAndRaiseMessage));
            _sslErrorsStrategyBox.Items.Add(new CbItem<SslErrorsStartegy>(SslErrorsStartegy.ContinueConnectionAndRaiseMessage, Resources.SslErrorsStrategy_AllowConnectionAndRaiseMessage));
            _sslErrorsStrategyBox.Items.Add(new CbItem<SslErrorsStartegy>(SslErrorsStartegy.Ignore, Resources.SslErrorsStrategy_Ignore));
        }

        #region WizardStepControl members


        public override string Instructions
        {
            get { return Resources.VCenterConnectParams; }
        }

        #endregion

        private void ConnectControlLoad(object sender, EventArgs e)
        {
            if (_useVims)
            {
                _connTypeBox.SelectedItem =
                    (from CbItem<ConnType> itm in _connTypeBox.Items
                     where itm.Value == ConnType.ConnToViis
                     select itm).First();
                // Fields are prefilled only when a debugger is attached; otherwise they keep the
                // values from the designer resources.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    _addressInput.Text = "127.0.0.1:7271";
                    _loginInput.Text = "admin";
                    _passwordInput.Text = "default";
                }
            }
            else
            {
                _connTypeBox.SelectedItem = (from CbItem<ConnType> itm in _connTypeBox.Items
                                             where itm.Value == ConnType.ConnToVCenter
                                             select itm).First();
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    _loginInput.Text = "root";
                    _passwordInput.Text = "<password>";
                }

            }
            // The SSL strategy always starts at ContinueConnectionAndRaiseMessage, whichever
            // target was selected.
            _sslErrorsStrategyBox.SelectedItem = (from CbItem<SslErrorsStartegy> itm in _sslErrorsStrategyBox.Items
                                                  where itm.Value == SslErrorsStartegy.ContinueConnectionAndRaiseMessage
                                                  select itm).First();
            // Applies the target-dependent read-only state of the address box after the selection
            // above.
            UpdateControlFields();
        }

        #region IWizardStepHandler


        public override bool HandleInput()
        {
            // On invalid input the error is already displayed; navigation is raised with the
            // second flag false and the wizard stays on this step.
            if (!HandleVcenterCreds())
            {
                RaiseNavigationEvent(true, false, true);

                return false;
            }
            // _useVims and _sslErrorsStrategy must be set before ConstructVCenterConfig below,
            // which reads both; the casts rely on a selected item, which Load provides.
            _useVims = (_connTypeBox.SelectedItem as CbItem<ConnType>).Value == ConnType.ConnToViis;

            _sslErrorsStrategy = (_sslErrorsStrategyBox.SelectedItem as CbItem<SslErrorsStartegy>).Value;

            //only after checking install params launch command execution
            UseDefaultExecuteAsyncImplementation = true;
            // This config reaches OnDoWorkCore as e.Argument and is built before any certificate
            // info exists.
            DoWorkCoreArgument = ConstructVCenterConfig();
            return true;
        }

        #endregion

        private void InputChanged(object sender, EventArgs e)
        {
            // Any edit hides the previous error and raises navigation with every flag true,
            // reversing the state left by a failed HandleInput.
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;

            RaiseNavigationEvent(true, true, true);
        }

        private bool HandleVcenterCreds()
        {
            string errorString = string.Empty;
            // On success the helper fills the address, user name and password fields through ref;
            // on failure only errorString is used and shown.
            if (!Utils.ExtractHttpsServerCreds(_addressInput, _loginInput, _passwordInput, ref _serverAddress, ref _userName, ref _password, ref errorString, true))
            {
                DisplayError(errorString);
                return false;
            }

            _enteredServerAddress = _addressInput.Text;

            return true;
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            // Ignored while detached; each time the control gets a parent again, the error panel
            // is hidden and the address box refreshed.
            if (Parent == null) return;

            _errorPanel.Visible = false;
            UpdateControlFields();
        }

        protected override void OnDoWorkCore(object sender, DoWorkEventArgs e)
        {
            // The worker thread gets Program.Language as its UI culture, so resource strings
            // produced during the check follow the interface language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(Program.Language);
            VCenterConfig config = (VCenterConfig)e.Argument;

            if (config.UseVims)
            {
                // A rejected certificate cancels the work and sets no result.
                if (!_certificateValidator.Validate(config.Uri, this))
                {
                    e.Cancel = true;
                    return;
                }

                // Nothing from this call is kept; the Viis result carries only the validator's
                // certificate info.
                VimsUtils.CheckVimsConnection(config);
                VimsWorkerResult result = new VimsWorkerResult { cerificateInfo = _certificateValidator.CertificateInfo };
                e.Result = result;

                return;
            }
            // if use vCenter
            using (var connection = new VCenterConnection(Utils.CreateSdkUrl(config.Address), Program.Language))
            {
                connection.Login(config.Login, config.Password);
                var checker = new EVVIVO.ObleTro.Common.PrivilegeChecker(connection.Service, connection.ServiceContent);

                EVVIVO.ObleTro.Common.PrivilegeCheckResult privilegeCheckResult =
                    checker.CheckPrivileges(connection.ServiceContent.rootFolder, EVVIVO.ObleTro.Common.Privileges.ForSvm);

                VCenterWorkerResult result = new VCenterWorkerResult
                {
                    privilegeCheckResult = privilegeCheckResult,
                    cerificateInfo = CommunicationObject.VCenterCertificateInfo
                };

                e.Result = result;
            }
        }

        protected override bool OnWorkerCompletedSuccessfully(object result, out System.Collections.Generic.List<string> warnings)
        {
            string errorString = null;
            warnings = new System.Collections.Generic.List<string>();

            // Branches on the result type set in OnDoWorkCore; a Viis result adds no error or
            // warnings here.
            if (result is VimsWorkerResult)
            {
                VimsWorkerResult vtResult = (VimsWorkerResult)result;
                _certificateInfo = vtResult.cerificateInfo;
            }


            /// vCenter section
            else if (result is VCenterWorkerResult)
            {
                VCenterWorkerResult vtResult = (VCenterWorkerResult)result;
                _certificateInfo = vtResult.cerificateInfo;
                // May append warnings and may set errorString; a non-null errorString fails the
                // step below.
                Utils.CheckVCenterPriveleges(vtResult.privilegeCheckResult, ref warnings, ref errorString);
            }
            else
            {
                // Any other result type is logged and reported as an internal error.
                Program.Log.WriteMessage("Undefined result of NorvevelConfig processing: " + result.ToString(), TraceLevel.Error);
                errorString = Messages.InstallerInternalError;
            }

            if (errorString != null)
            {
                DisplayError(errorString);
                return false;
            }

            // Rebuilt here so the stored config includes the _certificateInfo just taken from the
            // worker result.
            CommunicationObject.VCenterConfig = ConstructVCenterConfig();

            return true;
        }

        protected override void OnWorkerCompletedWithError(Exception error)
        {
            // The exception is written to the log first, then shown to the user.
            Program.Log.WriteException(error, null);
            DisplayError(error);
        }

        private VCenterConfig ConstructVCenterConfig()
        {
            // Viis builds its Uri from the raw entered text, while vCenter uses the parsed
            // _serverAddress; UUID is read from CommunicationObject.VCenter, which must already
            // hold service content.
            return new VCenterConfig
            {
                Uri = _useVims ? VimsUtils.AddressToHttpsUri(_enteredServerAddress) : _serverAddress,
                Login = _userName,
                Password = _password,
                UseVims = _useVims,
                Address = VimsUtils.ConstructAddressString(_enteredServerAddress),
                UUID = CommunicationObject.VCenter.ServiceContent.about.instanceUuid,
                CertificateInfo = _certificateInfo,
                SslErrorsStrategy = _sslErrorsStrategy
            };
        }

        private void SetNextStep()
        {
            // The next step is fixed at construction; any action other than Deploy or Update
            // throws, so the control cannot be created for other actions.
            switch (CommunicationObject.Action)
            {
                case WizardAction.Deploy:
                    NextStep = new ReadyToStartControl(CommunicationObject, this);
                    return;
                case WizardAction.Update:
                    NextStep = new Reconfigure.MigrateSettingsControl(CommunicationObject, this);
                    return;
                default:
                    throw new NotSupportedException("Not supported wizard action.");
            }
        }

        private void ConnectionTargetTypeChanged(object sender, EventArgs e)
        {
            UpdateControlFields();
            // Also calls InputChanged so that switching targets clears an old error and re-enables
            // navigation.
            InputChanged(sender, e);
        }

        private void UpdateControlFields()
        {
            // No selection counts as vCenter. For vCenter the address is reset to
            // CommunicationObject.VCenterEnteredAddress and locked; for Viis it becomes editable
            // and keeps its current text. Changing Text here also fires InputChanged.
            if (_connTypeBox.SelectedItem == null || (_connTypeBox.SelectedItem as CbItem<ConnType>).Value == ConnType.ConnToVCenter)
            {
                _addressInput.Text = CommunicationObject.VCenterEnteredAddress;
                _addressInput.ReadOnly = true;
            }
            else
                _addressInput.ReadOnly = false;
        }
        private void TextBox_Enter(object sender, EventArgs e)
        {
            // Selecting all text on focus lets typing replace the whole value.
            if (sender is TextBox)
            {
                (sender as TextBox).SelectAll();
            }
        }
        private void AdjustWidthComboBox_DropDown(object sender, EventArgs e)
        {
            ComboBox senderComboBox = (ComboBox)sender;
            int width = senderComboBox.DropDownWidth;
            Graphics g = senderComboBox.CreateGraphics();
            Font font = senderComboBox.Font;
            // Scroll bar width is added only when the list is longer than MaxDropDownItems; with
            // the three items added here, that happens only if MaxDropDownItems is below three.
            int vertScrollBarWidth =
                (senderComboBox.Items.Count > senderComboBox.MaxDropDownItems)
                ? SystemInformation.VerticalScrollBarWidth : 0;

            foreach (var item in senderComboBox.Items)
            {
                string s = senderComboBox.GetItemText(item);
                // Example: a text measuring 300.6 pixels with no scroll bar gives 300, which
                // exceeds the designer width of 284, so the width becomes 300.
                int newWidth = (int)g.MeasureString(s, font).Width + vertScrollBarWidth;
                if (width < newWidth)
                {
                    width = newWidth;
                }
            }
            // The Graphics object from CreateGraphics is released once measuring ends.
            g.Dispose();
            // The search starts from the current DropDownWidth, so the width can grow across
            // openings but never shrinks.
            senderComboBox.DropDownWidth = width;
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }
        /// <summary>
        /// Viis worker result, holding only the validator's certificate info.
        /// </summary>
        internal class VimsWorkerResult
        {
            public CertificateInfo cerificateInfo;
        }
        /// <summary>
        /// vCenter worker result, holding the privilege check and the certificate info.
        /// </summary>
        internal class VCenterWorkerResult
        {
            public EVVIVO.ObleTro.Common.PrivilegeCheckResult privilegeCheckResult;
            public CertificateInfo cerificateInfo;
        }
        private enum ConnType
        {
            ConnToVCenter,
            ConnToViis
        }

        /// <summary>
        /// ComboBox item that pairs a value with display text; ToString returns Text, which the box
        /// displays, while the lookups in this class compare Value.
        /// </summary>
        private class CbItem<T>
        {
            public readonly T Value;
            public readonly string Text;

            public CbItem(T value, string text)
            {
                Value = value;
                Text = text;
            }

            public override string ToString()
            {
                return Text;
            }
        }

    }
}
