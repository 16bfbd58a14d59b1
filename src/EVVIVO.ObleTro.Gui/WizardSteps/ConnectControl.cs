/*
 * Wizard step that takes a vCenter address, user name and password, signs in on a background
 * worker, checks that the account holds the privileges the chosen WizardAction needs, and then
 * picks the next wizard step. Edits to any input box call LoginDataChanged, which clears errors.
 * HandleInput parses the boxes into the private fields. ExecuteAsync packs those fields into
 * ConnectWorkerArgs and starts _backgroundWorker. BackgroundWorkerDoWork validates the server
 * certificate, replaces any earlier connection, logs in and checks privileges.
 * BackgroundWorkerCompleted then reports an error or cancellation, or fills the shared
 * StepsCommunicationObject and sets NextStep.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Certificates;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Common;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.WizardSteps.NetExt;
using EVVIVO.ObleTro.Gui.WizardSteps.Removal;
using EVVIVO.ObleTro.Gui.WizardSteps.SvmList;
using EVVIVO.ObleTro.VCenterCommunication;
using TraceLevel = EVVIVO.ObleTro.Gui.Logging.TraceLevel; 

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public partial class ConnectControl : WizardStepControl
    {
        /// <summary>
        /// Built in the constructor so that it captures the constructing thread's
        /// SynchronizationContext, because Validate is later called from the worker thread, whose
        /// own context differs. It also keeps the CertificateInfo that BackgroundWorkerCompleted
        /// copies out after a successful connect.
        /// </summary>
        private readonly PromptUserCertificateValidator _certificateValidator;

        /// <summary>
        /// Parsed by HandleInput from _addrInput; ExecuteAsync turns it into the SDK URL, and the
        /// completion handler resolves its Host to an IP.
        /// </summary>
        private Uri _serverAddress;
        /// <summary>
        /// The raw text of the address box, kept alongside the parsed Uri and handed on as
        /// VCenterEnteredAddress.
        /// </summary>
        private string _enteredServerAddress;
        private string _userName;
        private string _password;

        public ConnectControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            _certificateValidator = new PromptUserCertificateValidator(System.Threading.SynchronizationContext.Current);
        }


        public override string Instructions
        {
            get { return Resources.ConnectParameters; }
        }


        /// <summary>
        /// Uses _serverAddress, _userName and _password, which only HandleInput assigns, so
        /// HandleInput must have returned true before this runs. RaiseLongLoadStarted here is
        /// paired with RaiseLongLoadEnded at the start of BackgroundWorkerCompleted.
        /// </summary>
        public override void ExecuteAsync()
        {
            RaiseNavigationEvent(false, false, true);

            var args = new ConnectWorkerArgs
                       {
                           VCenterAddr = Utils.CreateSdkUrl(_serverAddress),
                           Login = _userName,
                           Password = _password
                       };

            RaiseLongLoadStarted();
            _backgroundWorker.RunWorkerAsync(args);
        }


        public override bool IsLastStep
        {
            get { return false; }
        }


        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorLayout; }
        }


        private void ConnectControlLoad(object sender, EventArgs e)
        {
            // With a debugger attached the boxes are prefilled. Each assignment fires
            // LoginDataChanged through TextChanged.
            if (Debugger.IsAttached)
            {
                _addrInput.Text = "203.0.113.31";
                _usernameInput.Text = "root";
                _passwordInput.Text = "<password>";
            }

            Dock = DockStyle.Fill;
        }


        private void BackgroundWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the worker thread's UI culture to Program.Language, so that resource text
            // produced on this thread, such as the privilege error message, matches the UI
            // language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            var args = (ConnectWorkerArgs)e.Argument;
            LogVcenterAddr(args.VCenterAddr);

            // When validation fails, setting Cancel makes BackgroundWorkerCompleted take its
            // Cancelled branch. No login is attempted and any existing connection is left in
            // place.
            if (!_certificateValidator.Validate(args.VCenterAddr, this))
            {
                e.Cancel = true;
                return;
            }

            // Any previous session is closed before the new login. A logout failure is only
            // logged, and VCenter is set to null either way, so it stays null if the following
            // login throws.
            if (CommunicationObject.VCenter != null)
            {
                try
                {
                    CommunicationObject.VCenter.Logout();
                }
                catch (Exception ex)
                {
                    Program.Log.WriteException(ex, "Error during logout");
                }
                CommunicationObject.VCenter = null;
            }

            var connection = new VCenterConnection(args.VCenterAddr.ToString(), Program.Language);
            // A failed login throws here. The BackgroundWorker passes the exception to
            // BackgroundWorkerCompleted as e.Error.
            connection.Login(args.Login, args.Password);
            LogVcenterInfo(connection);

            var privilegeChecker = new PrivilegeChecker(connection.Service, connection.ServiceContent);

            string[] privileges;

            // Each supported WizardAction maps to its own privilege list; an unknown action throws
            // NotSupportedException, which reaches the completion handler as an error.
            switch (CommunicationObject.Action)
            {
                case WizardAction.Deploy:
                    privileges = Privileges.ForInstallation;
                    break;

                case WizardAction.Update:
                    privileges = Privileges.ForUpdate;
                    break;

                case WizardAction.Uninstall:
                    privileges = Privileges.ForRemoval;
                    break;

                case WizardAction.Reconfigure:
                    privileges = Privileges.ForReconfiguration;
                    break;

                case WizardAction.DeployNetExtAgent:
                    privileges = Privileges.ForNetExtDeploy;
                    break;

                case WizardAction.RemoveNetExtAgent:
                    privileges = Privileges.ForNetExtRemoval;
                    break;

                case WizardAction.ViewSvmList:
                    privileges = Privileges.ForSvmListView;
                    break;

                default:
                    throw new NotSupportedException();
            }

            // Privileges are checked against the inventory root folder.
            var privilegeCheckResult = privilegeChecker.CheckPrivileges(connection.ServiceContent.rootFolder, privileges);

            // With any privilege missing, the names are logged, the new session is logged out, and
            // the thrown VCenterException text is what DisplayError shows to the user.
            if (privilegeCheckResult.Missing.Length > 0)
            {
                Program.Log.WriteMessage("Missed privileges: " + string.Join(", ", privilegeCheckResult.Missing), TraceLevel.Warning);
                connection.Logout();
                throw new VCenterException(Messages.NotEnoughPrivileges);
            }

            // Reached only after a successful login and privilege check, so later steps only see a
            // connection that passed both.
            CommunicationObject.VCenter = connection;
        }


        private void BackgroundWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            RaiseLongLoadEnded();

            // Error is checked before Cancelled. The error path raises navigation with the same
            // flags as a failed HandleInput (true, false, true). The cancelled path uses (true,
            // true, true), the same flags as an input edit.
            if (e.Error != null)
            {
                DisplayError(e.Error);

                RaiseErrorEvent(e.Error);
                RaiseNavigationEvent(true, false, true);

                return;
            }

            if (e.Cancelled)
            {
                RaiseNavigationEvent(true, true, true);
                return;
            }

            // Deploy, Update and DeployNetExtAgent need the Security Center address. When
            // NagentConfig.SecurityCenterIp fails Utils.CheckIp, SolvenoAddressControl is placed in
            // front of the chosen step and receives that step as its successor.
            bool requireSolvenoAddress = false;

            // This switch mirrors the one in BackgroundWorkerDoWork, and each case passes this
            // control as the previous step.
            switch (CommunicationObject.Action)
            {
                case WizardAction.Deploy:
                    requireSolvenoAddress = true;
                    NextStep = new OvaControl(CommunicationObject, this);
                    break;

                case WizardAction.Update:
                    requireSolvenoAddress = true;
                    NextStep = new OvaControl(CommunicationObject, this);
                    break;

                case WizardAction.Uninstall:
                    NextStep = new RemovalHostsControl(CommunicationObject, this);
                    break;

                case WizardAction.Reconfigure:
                    NextStep = new RemovalHostsControl(CommunicationObject, this);
                    break;

                case WizardAction.DeployNetExtAgent:
                    requireSolvenoAddress = true;
                    NextStep = new VShieldNetExtDeployControl(CommunicationObject, this);
                    break;

                case WizardAction.RemoveNetExtAgent:
                    NextStep = new VShieldNetExtRemovalControl(CommunicationObject, this);
                    break;

                case WizardAction.ViewSvmList:
                    NextStep = new SvmVersionListControl(CommunicationObject, this);
                    break;

                default:
                    throw new NotSupportedException();
            }

            if (requireSolvenoAddress && !IsSolvenoAddressOk())
            {
                NextStep = new SolvenoAddressControl(CommunicationObject, this, NextStep);
            }

            // Shared results are set only on this success path.
            ClearErrors();

            CommunicationObject.VCenterIP = Dns.GetHostAddresses(_serverAddress.Host)[0].ToString();
            CommunicationObject.VCenterEnteredAddress = _enteredServerAddress;
            CommunicationObject.VCenterCertificateInfo = _certificateValidator.CertificateInfo;

            // Signals completion with an empty array.
            RaiseCompleteEvent(new string[0]);
        }


        /// <summary>
        /// Any edit to the address, user or password box clears shown errors and resets navigation.
        /// </summary>
        private void LoginDataChanged(object sender, EventArgs e)
        {
            ClearErrors();
            RaiseNavigationEvent(true, true, true);
        }


        public override bool HandleInput()
        {
            string error = string.Empty;

            // ExtractHttpsServerCreds reads the three boxes and writes the parsed address, user
            // name, password and an error text back through the ref arguments. Its result decides
            // between showing that error and accepting the input.
            bool check = Utils.ExtractHttpsServerCreds(
                _addrInput,
                _usernameInput,
                _passwordInput,
                ref _serverAddress,
                ref _userName,
                ref _password,
                ref error,
                true);

            if (!check)
            {
                RaiseNavigationEvent(true, false, true);
                DisplayError(error);
                return false;
            }

            _enteredServerAddress = _addrInput.Text;

            ClearErrors();

            return true;
        }

        /// <summary>
        /// Runs on every reparenting. When the control is detached, Parent is null and nothing
        /// changes; when it is attached, the explanation text is set again.
        /// </summary>
        private void ConnectControlParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            _explanation.Text = Resources.Prompt_VcenterConnect;
        }

        /// <summary>
        /// NagentConfig has no value from the StepsCommunicationObject constructor, so it must be
        /// assigned before a Deploy, Update or DeployNetExtAgent connect completes, or this throws.
        /// </summary>
        private bool IsSolvenoAddressOk()
        {
            var solvenoAddress = CommunicationObject.NagentConfig.SecurityCenterIp;
            return Utils.CheckIp(solvenoAddress);
        }

        private void LogVcenterAddr(Uri uri)
        {
            Program.Log.WriteMessage(string.Format("VCenter addr: {0}", uri), TraceLevel.Debug);
        }

        /// <summary>
        /// Logs the server locale and the about.fullName string at Debug level, after a successful
        /// login.
        /// </summary>
        private void LogVcenterInfo(VCenterConnection vcenter)
        {
            var info = 
string.Format(
"VCenter locale: {0}\r\nVCenter version: {1}", 
vcenter.Locale, 
vcenter.ServiceContent.about.fullName);

            Program.Log.WriteMessage(info, TraceLevel.Debug);
        }
    }
}
