/*
 * Implements a wizard step where the user either keeps the current connection or enters a new
 * vCenter or VIIS address, login, password and SSL error strategy. HandleInput checks the choice,
 * rejects VIIS when any SVM has a product version known to be older than 3.1, reads the
 * credentials into fields and passes a VCenterConfig to the background work. OnDoWorkCore
 * validates the server certificate, then either checks the VIIS connection or logs in to vCenter
 * and checks privileges, returning a typed result. OnWorkerCompletedSuccessfully copies that
 * result into fields and rebuilds the config into CommunicationObject. ConstructVCenterConfig
 * reads the fields that HandleVcenterCreds fills, so credentials must be handled before any config
 * is built.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.VCenterCommunication;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.HostsSecurity;
using EVVIVO.ObleTro.Gui.Certificates;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
	public class ReconfigureNorvevelControl : WizardStepControl
	{

		/// <summary>
		/// ToString returns Text, so the ComboBox shows Text while callers read Value.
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
		
		/// <summary>
		/// Worker result for a VIIS connection, holding only the certificate info; the UUID is read
		/// from the existing vCenter connection when the work completes.
		/// </summary>
		internal class VimsWorkerResult
		{
			public EVVIVO.ObleTro.Common.CertificateValidation.CertificateInfo certificateInfo;
		}

		/// <summary>
		/// Worker result for a vCenter connection; OnWorkerCompletedSuccessfully tells it apart
		/// from VimsWorkerResult by a type test and takes the privileges, UUID and certificate info
		/// from it.
		/// </summary>
		internal class VCenterWorkerResult
		{
			public PrivilegeCheckResult privilegeCheckResult;
			public string vCenterUUID;
			public EVVIVO.ObleTro.Common.CertificateValidation.CertificateInfo certificateInfo;
		}
		
		/// <summary>
		/// Held as values of the _connTypeBox items; HandleInput turns the selected one into
		/// _useVims.
		/// </summary>
		private enum ConnType
		{
			ConnToVCenter,
			ConnToViis
		}
		
		#region Constants

		/// <summary>
		/// VIIS connections need an installed product version of at least 3.1, as checked by
		/// IsOldProductVersion.
		/// </summary>
		private const int FirstMajorVersionWithVIIS = 3;
		private const int FirstMinorVersionWithVIIS = 1;

		#endregion

		#region Fields

		private System.ComponentModel.IContainer components;

		private TableLayoutPanel _layoutPanel;
		private Label _header;
		private RadioButton _noChangesChoice;
		private RadioButton _changeChoice;
		private TableLayoutPanel _paramsPanel;
		private Label _loginCaption;
		private TextBox _loginInput;
		private Label _addressCaption;
		private TextBox _addressInput;
		private TableLayoutPanel _errorPanel;
		private PictureBox _errorPicture;
		private Label _errorMessage;
		private Label _passwordCaption;
		private TextBox _passwordInput;
		private Label _connTypeCaption;
		private ComboBox _connTypeBox;
		/// <summary>
		/// Filled by HandleVcenterCreds from the three inputs and read by ConstructVCenterConfig.
		/// </summary>
		private Uri _serverAddress;
		private string _enteredServerAddress;
		private string _userName;
		private string _password;
		/// <summary>
		/// False at construction, then set by HandleInput, so a later load of the step selects the
		/// connection type used last.
		/// </summary>
		private bool _useVims;
		/// <summary>
		/// This field and _vCenterUUID are filled when the worker completes; the config built in
		/// HandleInput carries their previous values, which are null on the first attempt unless
		/// the VIIS branch has set the UUID.
		/// </summary>
		private EVVIVO.ObleTro.Common.CertificateValidation.CertificateInfo _certificateInfo;
		private string _vCenterUUID;
		private MachineConfiguration.SslErrorsStartegy _sslErrorsStrategy;
		/// <summary>
		/// The same validator validates the certificate in OnDoWorkCore and then supplies its
		/// CertificateInfo for the worker result, so the two reads must stay in that order.
		/// </summary>
		private PromptUserCertificateValidator _certificateValidator;
		private Label _sslErrorsStrategyLabel;
		private ComboBox _sslErrorsStrategyBox;

		#endregion
		
		/// <summary>
		/// Disposes the designer's component container only on explicit disposal, then lets the
		/// base class release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReconfigureNorvevelControl));
            this._layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._header = new System.Windows.Forms.Label();
            this._noChangesChoice = new System.Windows.Forms.RadioButton();
            this._changeChoice = new System.Windows.Forms.RadioButton();
            this._paramsPanel = new System.Windows.Forms.TableLayoutPanel();
            this._loginCaption = new System.Windows.Forms.Label();
            this._loginInput = new System.Windows.Forms.TextBox();
            this._addressCaption = new System.Windows.Forms.Label();
            this._addressInput = new System.Windows.Forms.TextBox();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._passwordCaption = new System.Windows.Forms.Label();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._connTypeCaption = new System.Windows.Forms.Label();
            this._connTypeBox = new System.Windows.Forms.ComboBox();
            this._sslErrorsStrategyLabel = new System.Windows.Forms.Label();
            this._sslErrorsStrategyBox = new System.Windows.Forms.ComboBox();
            this._layoutPanel.SuspendLayout();
            this._paramsPanel.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _layoutPanel
            // 
            resources.ApplyResources(this._layoutPanel, "_layoutPanel");
            this._layoutPanel.Controls.Add(this._header, 0, 0);
            this._layoutPanel.Controls.Add(this._noChangesChoice, 0, 1);
            this._layoutPanel.Controls.Add(this._changeChoice, 0, 2);
            this._layoutPanel.Controls.Add(this._paramsPanel, 0, 3);
            this._layoutPanel.Name = "_layoutPanel";
            // 
            // _header
            // 
            resources.ApplyResources(this._header, "_header");
            this._layoutPanel.SetColumnSpan(this._header, 2);
            this._header.Name = "_header";
            // 
            // _noChangesChoice
            // 
            resources.ApplyResources(this._noChangesChoice, "_noChangesChoice");
            this._noChangesChoice.Checked = true;
            this._noChangesChoice.Name = "_noChangesChoice";
            this._noChangesChoice.TabStop = true;
            this._noChangesChoice.UseVisualStyleBackColor = true;
            // 
            // _changeChoice
            // 
            resources.ApplyResources(this._changeChoice, "_changeChoice");
            this._changeChoice.Name = "_changeChoice";
            this._changeChoice.UseVisualStyleBackColor = true;
            this._changeChoice.CheckedChanged += new System.EventHandler(this.ChangeChoiceCheckedChanged);
            // 
            // _paramsPanel
            // 
            resources.ApplyResources(this._paramsPanel, "_paramsPanel");
            this._layoutPanel.SetColumnSpan(this._paramsPanel, 2);
            this._paramsPanel.Controls.Add(this._loginCaption, 0, 2);
            this._paramsPanel.Controls.Add(this._loginInput, 1, 2);
            this._paramsPanel.Controls.Add(this._addressCaption, 0, 1);
            this._paramsPanel.Controls.Add(this._addressInput, 1, 1);
            this._paramsPanel.Controls.Add(this._errorPanel, 1, 5);
            this._paramsPanel.Controls.Add(this._passwordCaption, 0, 3);
            this._paramsPanel.Controls.Add(this._passwordInput, 1, 3);
            this._paramsPanel.Controls.Add(this._connTypeCaption, 0, 0);
            this._paramsPanel.Controls.Add(this._connTypeBox, 1, 0);
            this._paramsPanel.Controls.Add(this._sslErrorsStrategyLabel, 0, 4);
            this._paramsPanel.Controls.Add(this._sslErrorsStrategyBox, 1, 4);
            this._paramsPanel.Name = "_paramsPanel";
            // 
            // _loginCaption
            // 
            resources.ApplyResources(this._loginCaption, "_loginCaption");
            this._loginCaption.Name = "_loginCaption";
            // 
            // _loginInput
            // 
            resources.ApplyResources(this._loginInput, "_loginInput");
            this._loginInput.Name = "_loginInput";
            this._loginInput.TextChanged += new System.EventHandler(this.InputChanged);
            this._loginInput.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // _addressCaption
            // 
            resources.ApplyResources(this._addressCaption, "_addressCaption");
            this._addressCaption.Name = "_addressCaption";
            // 
            // _addressInput
            // 
            resources.ApplyResources(this._addressInput, "_addressInput");
            this._addressInput.Name = "_addressInput";
            this._addressInput.TextChanged += new System.EventHandler(this.InputChanged);
            this._addressInput.Enter += new System.EventHandler(this.TextBox_Enter);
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
            // _passwordCaption
            // 
            resources.ApplyResources(this._passwordCaption, "_passwordCaption");
            this._passwordCaption.Name = "_passwordCaption";
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.InputChanged);
            this._passwordInput.Enter += new System.EventHandler(this.TextBox_Enter);
            // 
            // _connTypeCaption
            // 
            resources.ApplyResources(this._connTypeCaption, "_connTypeCaption");
            this._connTypeCaption.Name = "_connTypeCaption";
            // 
            // _connTypeBox
            // 
            this._connTypeBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._connTypeBox.FormattingEnabled = true;
            resources.ApplyResources(this._connTypeBox, "_connTypeBox");
            this._connTypeBox.Name = "_connTypeBox";
            this._connTypeBox.SelectedIndexChanged += new System.EventHandler(this.ConnectionTargetTypeChanged);
            // 
            // _sslErrorsStrategyLabel
            // 
            resources.ApplyResources(this._sslErrorsStrategyLabel, "_sslErrorsStrategyLabel");
            this._sslErrorsStrategyLabel.Name = "_sslErrorsStrategyLabel";
            // 
            // _sslErrorsStrategyBox
            // 
            this._sslErrorsStrategyBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this._sslErrorsStrategyBox.FormattingEnabled = true;
            resources.ApplyResources(this._sslErrorsStrategyBox, "_sslErrorsStrategyBox");
            this._sslErrorsStrategyBox.Name = "_sslErrorsStrategyBox";
            this._sslErrorsStrategyBox.DropDown += new System.EventHandler(this.AdjustWidthComboBox_DropDown);
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._layoutPanel);
            this.Name = "ReconfigureNorvevelControl";
            this.Load += new System.EventHandler(this.ConnectControlLoad);
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._layoutPanel.ResumeLayout(false);
            this._layoutPanel.PerformLayout();
            this._paramsPanel.ResumeLayout(false);
            this._paramsPanel.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

		public override string Instructions
		{
			get
			{
				return Gui.Properties.Resources.ReconfigureNorvevel;
			}
		}

		public ReconfigureNorvevelControl(StepsCommunicationObject communication, WizardStepControl previousStep)
			: base(communication, previousStep)
		{
			InitializeComponent();
			
			// The following step is fixed to the password reconfiguration step, whichever choice
			// is made here.
			NextStep = new PasswordReconfigureControl(CommunicationObject, this);
	
			_useVims = false;
			// Captured here on the UI thread so the validator can prompt the user while validation
			// runs on the worker thread.
			_certificateValidator = new PromptUserCertificateValidator(SynchronizationContext.Current);
			
			// Items are added in display order; the load handler finds them by Value, not by
			// index, so reordering here does not break selection.
			_connTypeBox.Items.Add(new CbItem<ConnType>(ConnType.ConnToVCenter, Gui.Properties.Resources.InventorySourceConnectionType_VCenter));
			_connTypeBox.Items.Add(new CbItem<ConnType>(ConnType.ConnToViis, Gui.Properties.Resources.InventorySourceConnectionType_Viis));

			_sslErrorsStrategyBox.Items.Add(new CbItem<MachineConfiguration.SslErrorsStartegy>(
				MachineConfiguration.SslErrorsStartegy.StopConnectionAndRaiseMessage, Properties.Resources.SslErrorsStrategy_DenyConnectionAndRaiseMessage));
			_sslErrorsStrategyBox.Items.Add(new CbItem<MachineConfiguration.SslErrorsStartegy>(
				MachineConfiguration.SslErrorsStartegy.ContinueConnectionAndRaiseMessage, Properties.Resources.SslErrorsStrategy_AllowConnectionAndRaiseMessage));
			_sslErrorsStrategyBox.Items.Add(new CbItem<MachineConfiguration.SslErrorsStartegy>(
				MachineConfiguration.SslErrorsStartegy.Ignore, Properties.Resources.SslErrorsStrategy_Ignore));
		}

        #region Changes choice handlers

        /// <summary>
        /// Selects the connection type that matches _useVims each time the control loads.
        /// </summary>
        private void ConnectControlLoad(object sender, EventArgs e)
		{
			if (_useVims)
			{
				// First cannot fail here, because the constructor always adds both connection
				// types.
				_connTypeBox.SelectedItem = _connTypeBox.Items.Cast<CbItem<ConnType>>().Where(itm => itm.Value == ConnType.ConnToViis).First();
				
				// When a debugger is attached, the inputs are prefilled for debugging.
				if (System.Diagnostics.Debugger.IsAttached)
				{
					_addressInput.Text = "127.0.0.1:7271";
					_loginInput.Text = "admin";
					_passwordInput.Text = "default";
				}
			}
			else
			{
				_connTypeBox.SelectedItem = _connTypeBox.Items.Cast<CbItem<ConnType>>().Where(itm => itm.Value == ConnType.ConnToVCenter).First();
				
				if (System.Diagnostics.Debugger.IsAttached)
				{
					_addressInput.Text = CommunicationObject.VCenterEnteredAddress;
					_loginInput.Text = "root";
					_passwordInput.Text = "<password>";
				}
			}
            // Every load resets the SSL strategy to allow-with-message, whatever was chosen
            // before.
            _sslErrorsStrategyBox.SelectedItem = _sslErrorsStrategyBox.Items.Cast<CbItem<MachineConfiguration.SslErrorsStartegy>>()
											 .Where(itm => itm.Value == MachineConfiguration.SslErrorsStartegy.ContinueConnectionAndRaiseMessage).First();
		}

        /// <summary>
        /// Returns true when the version is older than 3.1, false otherwise, and null when the text
        /// is null, has fewer than two parts or has a non-numeric part. For example, "2.5" and
        /// "3.0.4" give true, "3.1.2" gives false and "3.x" gives null.
        /// </summary>
        private static bool? IsOldProductVersion(string version)
        {
            try
            {
                // A null version throws here and the catch returns null. A single part such as "2"
                // still returns true, because the major check comes before numbers[1] is read,
                // while "3" reaches numbers[1], throws and returns null.
                string[] sections = version.Split('.');
                int[] numbers = sections.Select(s => int.Parse(s)).ToArray();

                if (numbers[0] < FirstMajorVersionWithVIIS)
                    return true;

                if (numbers[0] == FirstMajorVersionWithVIIS && numbers[1] < FirstMinorVersionWithVIIS)
                    return true;

                return false;
            }
            catch
            {
                return null;
            }
        }

		/// <summary>
		/// Uses the first installed product accepted by ProductSecurityChecker.IsEpSecProductInfo;
		/// a VM without such a product gives null.
		/// </summary>
		private static bool? IsOldVersionSvm(VirtualMachine vm)
		{
			VimApi.VAppProductInfo productInfo = vm.InstalledProducts.FirstOrDefault(ProductSecurityChecker.IsEpSecProductInfo);
			if (productInfo != null)
            {
				return IsOldProductVersion(productInfo.fullVersion);
            }
			return null;
		}

		/// <summary>
		/// Returns false to keep the user on this step after showing an error; returns true either
		/// when no change is chosen or when the change has been prepared for the background work.
		/// </summary>
		public override bool HandleInput()
		{
			// Cleared first so a failed or cancelled attempt leaves no stale config. It is set
			// again only after the worker succeeds.
			CommunicationObject.VCenterConfig = null;

			// Relies on the load handler having selected an item; with no selection the as-cast
			// gives null and reading Value throws.
			_useVims = (_connTypeBox.SelectedItem as CbItem<ConnType>).Value == ConnType.ConnToViis;

			// Nothing is validated when the user keeps the current connection.
			if (_changeChoice.Checked)
			{
				if (_useVims)
				{
					// The query is lazy, so it runs once for Any and again for the log line below.
					var oldSvms = CommunicationObject.MachineChanges.Values.Where((VirtualMachine vm) =>
                                                                                  {
                                                                                      bool? isOld = IsOldVersionSvm(vm);
                                                                                      // An unknown or unparseable version yields null and
                                                                                      // does not block the connection; only a version
                                                                                      // known to be older does.
                                                                                      return isOld == true;
                                                                                  });

					if (oldSvms.Any())
					    {
						Program.Log.WriteMessage("SVMs do not support VIIS: " + string.Join(", ", oldSvms.Select((VirtualMachine vm) => vm.Name).ToArray()), Logging.TraceLevel.Information);

						DisplayError(Properties.Messages.TooOldVersionForVimsConnection);
						RaiseNavigationEvent(true, false, true);
						return false;
					}
			    }

				Program.Log.WriteMessage("New VCenter address is [" + _addressInput.Text + "]", Logging.TraceLevel.Debug);

				if (!HandleVcenterCreds())
				{
					RaiseNavigationEvent(true, false, true);
					return false;
				}

				if (_useVims)
				{
					// For VIIS the UUID comes from the existing vCenter connection in
					// CommunicationObject, not from the entered server.
					_vCenterUUID = CommunicationObject.VCenter.ServiceContent.about.instanceUuid;
				}
				// The SSL strategy is read only here, so a change in the box after this call does
				// not reach the config.
				_sslErrorsStrategy = (_sslErrorsStrategyBox.SelectedItem as CbItem<MachineConfiguration.SslErrorsStartegy>).Value;

				UseDefaultExecuteAsyncImplementation = true;
				// Built now so OnDoWorkCore receives it as e.Argument. The certificate info and
				// UUID in it may be stale, so the config is rebuilt after the worker succeeds.
				DoWorkCoreArgument = ConstructVCenterConfig();
			}
			else
			{
				// With no changes, the async work is skipped and VCenterConfig stays null.
				UseDefaultExecuteAsyncImplementation = false;
			}

			return true;
		}

		#endregion
		
		#region Events

		/// <summary>
		/// Hides any leftover error when the step is shown again under a new parent.
		/// </summary>
		private void ControlParentChanged(object sender, EventArgs e)
		{
			this._errorPanel.Visible = false;
		}

		/// <summary>
		/// Any toggle hides the last error and raises the navigation event so the wizard buttons
		/// are updated.
		/// </summary>
		private void ChangeChoiceCheckedChanged(object sender, EventArgs e)
		{
			this._errorPanel.Visible = false;
			// The connection fields are editable only when the user chooses to change the
			// connection.
			this._paramsPanel.Enabled = this._changeChoice.Checked;
			RaiseNavigationEvent(true, true, true);
		}

		/// <summary>
		/// A connection type change is handled like an edit of the text inputs.
		/// </summary>
		private void ConnectionTargetTypeChanged(object sender, EventArgs e)
		{
			InputChanged(sender, e);
		}

		private void InputChanged(object sender, EventArgs e)
		{
			_errorPanel.Visible = false;
			RaiseNavigationEvent(true, true, true);
		}

		#endregion

		#region Private implementation

		/// <summary>
		/// Returns false after showing the warning filled in by Utils.ExtractHttpsServerCreds; on
		/// success the raw address text is also stored for ConstructVCenterConfig.
		/// </summary>
		private bool HandleVcenterCreds()
		{
			string warning = string.Empty;

			// On failure, warning holds the message to display.
			if (!Utils.ExtractHttpsServerCreds(_addressInput, _loginInput, _passwordInput, ref _serverAddress, ref _userName, ref _password, ref warning, true))
			{
				DisplayError(warning);
				return false;
			}

			// The raw text is kept because ConstructVCenterConfig derives Address and the VIIS Uri
			// from it, while a vCenter Uri uses the parsed _serverAddress.
			_enteredServerAddress = _addressInput.Text;

			return true;
		}

		#endregion

		/// <summary>
		/// Runs on the background worker. A rejected certificate cancels the work. Connection and
		/// login exceptions are not caught here.
		/// </summary>
		protected override void OnDoWorkCore(object sender, DoWorkEventArgs e)
		{
			// The argument is the config that HandleInput stored in DoWorkCoreArgument.
			var config = (Deploy.SvmConfiguration.VCenterConfig)e.Argument;

			if (config.UseVims)
			{
				// Both branches validate the certificate of config.Uri first; a rejection sets
				// Cancel and leaves Result unset.
				if (!_certificateValidator.Validate(config.Uri, this))
				{
					e.Cancel = true;
					return;
				}

				VimsUtils.CheckVimsConnection(config);

				e.Result = new VimsWorkerResult() { certificateInfo = _certificateValidator.CertificateInfo };
			}
			else
			{
				if (!_certificateValidator.Validate(config.Uri, this))
				{
					e.Cancel = true;
					return;
				}

				// The SDK URL is built from the Address string, not from config.Uri; the
				// connection is disposed once privileges and the UUID have been read.
				using (var vc = new VCenterConnection(Utils.CreateSdkUrl(config.Address), Program.Language))
				{
					vc.Login(config.Login, config.Password);

					var pc = new PrivilegeChecker(vc.Service, vc.ServiceContent);
					// Checks the privileges in Privileges.ForSvm at the inventory root folder.
					var pcr = pc.CheckPrivileges(vc.ServiceContent.rootFolder, Privileges.ForSvm);

					e.Result = new VCenterWorkerResult()
					{
						privilegeCheckResult = pcr,
						vCenterUUID = vc.ServiceContent.about.instanceUuid,
						certificateInfo = _certificateValidator.CertificateInfo
					};
				}
			}
		}

		/// <summary>
		/// Fails the step when localized ends up non-null. Privilege warnings can be returned even
		/// when the step succeeds.
		/// </summary>
		protected override bool OnWorkerCompletedSuccessfully(object result, out List<string> warnings)
		{
			string localized = null;
			warnings = new List<string>();

			if (result is VimsWorkerResult)
			{
				VimsWorkerResult rslt = (VimsWorkerResult)result;

				_certificateInfo = rslt.certificateInfo;
				// As in HandleInput, a VIIS connection takes its UUID from the vCenter connection
				// already held in CommunicationObject.
				_vCenterUUID = CommunicationObject.VCenter.ServiceContent.about.instanceUuid;
			}
			else if (result is VCenterWorkerResult)
			{
				VCenterWorkerResult rslt = (VCenterWorkerResult)result;

				_certificateInfo = rslt.certificateInfo;
				_vCenterUUID = rslt.vCenterUUID;

				// Fills warnings for the user and sets localized when the privilege result should
				// fail the step.
				Utils.CheckVCenterPriveleges(rslt.privilegeCheckResult, ref warnings, ref localized);
			}
			else
			{
				// Any other result type is logged and fails the step with the internal error
				// message.
				Program.Log.WriteMessage("Undefined result of ReconfigureNorvevel processing: " + result.ToString(), TraceLevel.Error);
                localized = Properties.Messages.InstallerInternalError;
			}

			if (localized != null)
			{
				DisplayError(localized);
				return false;
			}
			
			// Rebuilt here so the stored config carries the certificate info and UUID gathered by
			// the worker.
			CommunicationObject.VCenterConfig = ConstructVCenterConfig();
			return true;
		}

		/// <summary>
		/// Logs the exception and shows it in this step's error panel.
		/// </summary>
		protected override void OnWorkerCompletedWithError(Exception error)
		{
			Program.Log.WriteException(error, null);
			DisplayError(error);
		}

		/// <summary>
		/// Gives the base class the panel where errors of this step are shown.
		/// </summary>
		protected override TableLayoutPanel ErrorPanel
		{
			get { return _errorPanel; }
		}

		void LogVcenterAddr(Uri uri)
		{
			Program.Log.WriteMessage(string.Format("VCenter addr: {0}", uri.ToString()), Logging.TraceLevel.Debug);
		}

		void LogVcenterInfo(VCenterConnection vcenter)
		{
			// Writes the locale and the vCenter full name on two lines of one debug message.
			string msg = "VCenter locale: {0}\r\nVCenter version: {1}";
			
			Program.Log.WriteMessage(
				string.Format(msg, vcenter.Locale, vcenter.ServiceContent.about.fullName), Logging.TraceLevel.Debug);
		}

		/// <summary>
		/// Selecting all the text on entry lets typing replace the old value.
		/// </summary>
		private void TextBox_Enter(object sender, EventArgs e)
		{
			if (sender is TextBox)
			{
				(sender as TextBox).SelectAll();
			}
		}

		/// <summary>
		/// Widens the drop-down to the widest item text, plus the scrollbar width when the items
		/// exceed MaxDropDownItems. It never shrinks. For example, a current width of 100 and items
		/// measuring 80 and 130 give 130.
		/// </summary>
		private void AdjustWidthComboBox_DropDown(object sender, EventArgs e)
		{
			// The cast assumes the handler is attached only to combo boxes; here it is attached to
			// _sslErrorsStrategyBox.
			ComboBox senderCombobox = (ComboBox)sender;
			int width = senderCombobox.DropDownWidth;
			using (Graphics g = senderCombobox.CreateGraphics())
			{
				Font f = senderCombobox.Font;
				// The scrollbar width is added to every item's measured width, but only when the
				// list has more items than MaxDropDownItems, as only then does the list scroll.
				int vertScrollBarWidth = (senderCombobox.Items.Count > senderCombobox.MaxDropDownItems)
					? SystemInformation.VerticalScrollBarWidth : 0;

				foreach (var obj in senderCombobox.Items)
				{
					var itemText = senderCombobox.GetItemText(obj);
					int newWidth = (int)g.MeasureString(itemText, f).Width
						+ vertScrollBarWidth;
					if (width < newWidth)
					{
						width = newWidth;
					}
				}
			}
			senderCombobox.DropDownWidth = width;
		}

		/// <summary>
		/// Builds a snapshot of the current fields, so it is called once in HandleInput and again
		/// after the worker. For VIIS the Uri comes from AddressToHttpsUri on the entered text,
		/// while vCenter uses the parsed _serverAddress; Address is taken from the entered text in
		/// both cases.
		/// </summary>
		private Deploy.SvmConfiguration.VCenterConfig ConstructVCenterConfig()
		{
			return new Deploy.SvmConfiguration.VCenterConfig()
			{
				Uri = _useVims
					? VimsUtils.AddressToHttpsUri(_enteredServerAddress)
					: _serverAddress,
				Login = _userName,
				Password = _password,
				UseVims = _useVims,
				Address = VimsUtils.ConstructAddressString(_enteredServerAddress),
				UUID = _vCenterUUID,
				CertificateInfo = _certificateInfo,
				SslErrorsStrategy = _sslErrorsStrategy
			};
		}
	}
}
