/*
 * Wizard page that sets how deployed machines get network settings: DHCP, manual entry, or a
 * common gateway, DNS and netmask typed here. HandleInput writes the choice into every entry of
 * the shared deploy parameters, validates the typed addresses first when the default option is
 * chosen, and picks the next page. The error panel and navigation state are reset whenever the
 * user edits an address or changes option. Key filtering limits the three text boxes to digits,
 * dots and backspace.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    /// <summary>
    /// Страница выбора способа назначения сетевых параметров.
    /// </summary>
    public partial class IpDistributionControl : WizardStepControl
    {
        public IpDistributionControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
        }

        public IpDistributionControl(StepsCommunicationObject communication)
            : base(communication, null)
        {
            InitializeComponent();
        }

        public override string Instructions
        {
            get
            {
                return Resources.NetworkSettings;
            }
        }

        public override bool IsLastStep
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Returning false keeps the wizard on this page. For the default option the check runs
        /// inside the loop, so a failure stops before the first entry's gateway, DNS and netmask
        /// are written. With no deploy parameters nothing is validated and the method returns true.
        /// </summary>
        public override bool HandleInput()
        {
            foreach (UserInputParams inputParams in CommunicationObject.DeployParameters.Values)
            {
                if (inputParams.CustomProperties == null)
                {
                    inputParams.CustomProperties = new Dictionary<string, string>();
                }

                if (_dhcpOption.Checked || _mannualOption.Checked)
                {
                    // With DHCP or manual entry every network property is set to empty, so no
                    // value from the default option survives a change of option.
                    foreach (string property in StepsCommunicationObject.NetworkProperties)
                    {
                        inputParams.CustomProperties[property] = string.Empty;
                    }
                }
                else if (_withDefaultsOption.Checked)
                {
                    if (!CheckIPs())
                    {
                        return false;
                    }
                    inputParams.CustomProperties[StepsCommunicationObject.GatewayProperty] = _gatewayInput.Text;
                    inputParams.CustomProperties[StepsCommunicationObject.DnsProperty] = _dnsInput.Text;
                    inputParams.CustomProperties[StepsCommunicationObject.NetmaskProperty] = _netmaskInput.Text;
                    // The per-machine IP is left empty; only the shared gateway, DNS and netmask
                    // come from this page.
                    inputParams.CustomProperties[StepsCommunicationObject.IpProperty] = string.Empty;
                }
                else
                {
                    throw new NotImplementedException("Unknow option");
                }
            }

            // Only DHCP skips to the passwords page; manual entry and defaults both continue to
            // the network parameters page.
            if (_dhcpOption.Checked)
            {
                NextStep = new SvmConfiguration.PasswordsControl(CommunicationObject, this);
            }
            else
            {
                NextStep = new NetworkParametersControl(CommunicationObject, this);
            }

            var logText = new StringBuilder();
            logText.AppendLine("IP options:");
            logText.AppendLine("    Use DHCP: " + (_dhcpOption.Checked ? "TRUE" : "false"));
            logText.AppendLine("    Gateway: " + _gatewayInput.Text);
            logText.AppendLine("    DNS: " + _dnsInput.Text);
            logText.AppendLine("    NetMask: " + _netmaskInput.Text);
            Program.Log.WriteMessage(logText.ToString(), TraceLevel.Debug);
            return true;
        }

        /// <summary>
        /// Проверяет введённые адреса и маску подсети.
        /// </summary>
        private bool CheckIPs()
        {
            // Gateway is checked before DNS, so when both are invalid the gateway box gets focus.
            // The netmask is checked only when both addresses pass, and it has its own message.
            var ipInputs = new[] { _gatewayInput, _dnsInput };
            TextBox wrongInput = ipInputs.FirstOrDefault(input => !Utils.CheckIp(input.Text));
            if (wrongInput != null)
            {
                _errorText.Text = Messages.IncorrectIpValue;
            }
            else if (!Utils.CheckSubnetMask(_netmaskInput.Text))
            {
                _errorText.Text = Messages.IncorrectSubnetMaskValue;
                wrongInput = _netmaskInput;
            }

            if (wrongInput != null)
            {
                wrongInput.Focus();
                _errorLayout.Visible = true;
                // The middle flag is false here; IpInputTextChanged and RadioButtonCheckedChanged
                // raise it as true again.
                RaiseNavigationEvent(true, false, true);
                return false;
            }
            return true;
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get
            {
                return _errorLayout;
            }
        }

        /// <summary>
        /// Wired only to the default option, but that button is also unchecked when another option
        /// is picked, so this runs on every move into or out of the default option.
        /// </summary>
        private void RadioButtonCheckedChanged(object sender, EventArgs e)
        {
            if (_withDefaultsOption.Checked)
            {
                _inputPanel.Enabled = true;
                return;
            }
            _errorLayout.Visible = false;
            RaiseNavigationEvent(true, true, true);
            _inputPanel.Enabled = false;
        }

        private void IpInputKeyPress(object sender, KeyPressEventArgs e)
        {
            // Characters other than digits, '.' and backspace are marked handled so the text box
            // does not insert them; typing "a" or "," does nothing.
            if (!char.IsDigit(e.KeyChar) && e.KeyChar != '.' && e.KeyChar != '\b')
            {
                e.Handled = true;
            }
        }

        private void IpDistributionControlLoad(object sender, EventArgs e)
        {
            // Initial error text; CheckIPs sets the matching message each time it fails.
            _errorText.Text = Messages.IncorrectIpValue;
        }

        private void ControlParentChanged(object sender, EventArgs e)
        {
            // Hides a leftover error when the page is attached to a parent; detaching (null
            // parent) changes nothing.
            if (Parent == null)
                return;
            _errorLayout.Visible = false;
        }

        private void IpInputTextChanged(object sender, EventArgs e)
        {
            _errorLayout.Visible = false;
            RaiseNavigationEvent(true, true, true);
        }
    }
}
