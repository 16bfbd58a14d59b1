/*
 * Wizard step that collects a vShield Manager address, login and password, checks them on a
 * background worker and hands the connected manager to the following steps. HandleInput rejects
 * empty fields. ExecuteAsync blocks navigation and runs CheckVshield, which builds a
 * VShieldManagerHelper and requires write access. EndCheckVShield either logs and displays the
 * error, or stores the manager in the communication object and completes the step. The next step
 * is PrepareStepControl.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using Messages=EVVIVO.ObleTro.Gui.Properties.Messages;
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class VShieldConnectionControl : WizardStepControl
    {
        public VShieldConnectionControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            NextStep = new PrepareStepControl(CommunicationObject, this);
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        public override string Instructions
        {
            get { return Properties.Resources.vShieldConnection; }
        }

        public override bool HandleInput()
        {
            string error = string.Empty;

            var controls = new[] { _ipInput, _loginInput, _passwordInput };
            // Fields are checked in the order address, login, password, and the first empty one
            // gets focus; text made only of spaces counts as filled.
            var emptyControl = controls.FirstOrDefault(input => string.IsNullOrEmpty(input.Text));

            if (emptyControl != null)
            {
                emptyControl.Focus();
                error = Messages.MustSpecifyValue;
            }

            _errorMessage.Text = error;
            if (!string.IsNullOrEmpty(error))
            {
                _errorPanel.Visible = true;
                RaiseNavigationEvent(true, false);

                return false;
            }

            _errorPanel.Visible = false;
            return true;
        }

        public override void ExecuteAsync()
        {
            RaiseNavigationEvent(false, false);
            RaiseLongLoadStarted();

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += CheckVshield;
            worker.RunWorkerCompleted += EndCheckVShield;
            worker.RunWorkerAsync();
        }

        private void CheckVshield(object sender, DoWorkEventArgs arg)
        {
            // The worker thread takes its UI culture from Program.Language so that messages it
            // raises carry localized text.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            const string vendorName = VShieldConfig.VendorId;
            const int solutionPort = VShieldConfig.LocationPort;
            IPAddress solutionAddress = IPAddress.Parse(VShieldConfig.LocationIP);

            // Port 443 is fixed; only the address comes from the form.
            VShieldManagerHelper manager = new VShieldManagerHelper(_ipInput.Text, 443, _loginInput.Text, _passwordInput.Text);
            manager.Vendor = new VendorInfo() { Id = vendorName, Title = VShieldConfig.VendorTitle };
            manager.Solution = new SolutionInfo() {Id = "7498071167106809856",
                Title = VShieldConfig.SolutionTitle, Location = new IPEndPoint(solutionAddress, solutionPort) };

            if (!manager.CheckWriteAccess())
            {
                // Thrown on the worker, this reaches EndCheckVShield as arg.Error with the
                // localized privilege message.
                throw new VCenterException(Messages.NotEnoughPrivileges);
            }

            // Credentials are stored only after the write-access check passes.
            CommunicationObject.VShieldConfig = new VShieldConfig()
            {
                IP = _ipInput.Text,
                Login = _loginInput.Text,
                Password = _passwordInput.Text
            };

            arg.Result = manager;
        }

        private void EndCheckVShield(object sender, RunWorkerCompletedEventArgs arg)
        {
            RaiseLongLoadEnded();

            // Result is read only after this check, because RunWorkerCompletedEventArgs.Result
            // throws when Error is set.
            if (arg.Error != null)
            {
                Program.Log.WriteException(arg.Error);
                DisplayError(arg.Error);
                RaiseNavigationEvent(true, false);

                return;
            }

            Program.Log.WriteMessage(
                string.Format("VShieldManager connected: {0}", _ipInput.Text),
                TraceLevel.Information);

            CommunicationObject.VShieldManager = (VShieldManagerHelper)arg.Result;

            RaiseNavigationEvent(true, true);
            RaiseCompleteEvent();
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            if (Parent == null) return;

            // Each time the step is shown again, any previous error is cleared.
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;
        }

        private void InputTextChanged(object sender, EventArgs e)
        {
            // Any edit clears the error and re-enables navigation with (true, true), the same call
            // made after a successful connection.
            _errorMessage.Text = string.Empty;
            _errorPanel.Visible = false;

            RaiseNavigationEvent(true, true);
        }
    }
}
