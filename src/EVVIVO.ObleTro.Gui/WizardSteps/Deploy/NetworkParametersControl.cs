/*
 * A wizard step that shows one grid row per deployment host with IP, netmask, gateway and DNS,
 * read from that host's CustomProperties whenever the control gets a parent. Every finished cell
 * edit revalidates the table and updates navigation through RaiseNavigationEvent. HandleInput also
 * treats empty cells as errors, then writes the trimmed, formatted cell values back into
 * CustomProperties. The background work in OnDoWorkCore looks in each host's datacenter for VMs
 * that already use the IP stored in CustomProperties. A VM that is not powered off produces a
 * WorkResult, which OnWorkerCompletedSuccessfully shows as an error on that host's IP cell.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy {
    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;
    using EVVIVO.ObleTro.Common.ErrorHandling;
    using EVVIVO.ObleTro.Common.VSphere;
    using EVVIVO.ObleTro.Deployment;
    using EVVIVO.ObleTro.Gui.Logging;
    using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
    using EVVIVO.ObleTro.Gui.Properties;
    using EVVIVO.ObleTro.VCenterCommunication;
    using VimApi;
    using TraceLevel = EVVIVO.ObleTro.Gui.Logging.TraceLevel;

    /// <summary>
    /// A wizard step which allows to configure network setting of VMs.
    /// </summary>
    public partial class NetworkParametersControl : WizardStepControl {
        public NetworkParametersControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep) {
            UseDefaultExecuteAsyncImplementation = true;
            InitializeComponent();
            // The next step gets the same communication object, with this control as its previous
            // step.
            NextStep = new PasswordsControl(CommunicationObject, this);
        }

        #region WizardStepControl overridden members

        public override string Instructions {
            get {
                return Resources.SpecifyNetworkProperties;
            }
        }

        public override bool HandleInput() {
            // Passing true makes empty cells errors here; edits pass false, so a partly filled
            // table flags only malformed values while the user is still typing.
            if (!ValidateAllCells(true)) {
                return false;
            }

            var stringBuilder = new StringBuilder();
            stringBuilder.AppendLine("IP addresses:");

            foreach (DataGridViewRow row in _settingsGrid.Rows) {
                var host = (string)row.Cells[_hostColumn.Index].Value;
                UserInputParams mainParams = CommunicationObject.DeployParameters[host];
                mainParams.CustomProperties[StepsCommunicationObject.IpProperty] = (string)row.Cells[_ipColumn.Index].FormattedValue;
                mainParams.CustomProperties[StepsCommunicationObject.NetmaskProperty] = (string)row.Cells[_netmaskColumn.Index].FormattedValue;
                mainParams.CustomProperties[StepsCommunicationObject.GatewayProperty] = (string)row.Cells[_gatewayColumn.Index].FormattedValue;
                mainParams.CustomProperties[StepsCommunicationObject.DnsProperty] = (string)row.Cells[_dnsColumn.Index].FormattedValue;
                stringBuilder.AppendLine(String.Concat(
                    "   Host ",
                    mainParams.Host.Name,
                    ", SVM IP = ", (string)row.Cells[_ipColumn.Index].FormattedValue));
            }

            Program.Log.WriteMessage(stringBuilder.ToString(), TraceLevel.Debug);
            return true;
        }

        protected override TableLayoutPanel ErrorPanel {
            get { return _errorPanel; }
        }

        protected override void OnDoWorkCore(object sender, DoWorkEventArgs e) {
            VCenterConnection connection = CommunicationObject.VCenter;
            var navigator = new InventoryNavigator(connection.Service, connection.ServiceContent);
            var propertyLoader = new SimplePropertyLoader(connection.Service, connection.ServiceContent);
            VimService service = connection.Service;
            ManagedObjectReference searchIndex = connection.ServiceContent.searchIndex;

            // The IP search is limited to the datacenter that holds the host, which is found by
            // walking up the inventory from the host reference.
            foreach (var hostVmParams in CommunicationObject.DeployParameters) {
                string hostName = hostVmParams.Key;
                UserInputParams mainParams = hostVmParams.Value;
                ManagedObjectReference hostMoid = mainParams.Host.ServerObjectReference;
                string ip = mainParams.CustomProperties[StepsCommunicationObject.IpProperty];
                ManagedObjectInfo datacenterInfo = navigator.FindParentByType(hostMoid, "Datacenter");
                // With vmSearch set to true, FindAllByIp looks for virtual machines that have this
                // IP in the given datacenter; a null result means no matches and skips the loop.
                ManagedObjectReference[] vms = service.FindAllByIp(searchIndex, datacenterInfo.Reference, ip, true);
                if (vms != null) {
                    foreach (ManagedObjectReference moid in vms) {
                        var powerState = propertyLoader.LoadProperty<VirtualMachinePowerState>(moid, "runtime.powerState");

                        // Only powered-off VMs are allowed to keep the IP; a suspended or running
                        // VM is a conflict. The first conflict ends the whole scan, so each run
                        // reports at most one host. When nothing is found, e.Result stays null.
                        if (powerState != VirtualMachinePowerState.poweredOff) {
                            string errorMessage = String.Format(Messages.VmIpAddressConflictFormat, datacenterInfo.Name);
                            e.Result = new WorkResult {
                                ErrorMessage = errorMessage, 
                                HostName = hostName,
                            };
                            return;
                        }
                    }
                }
            }
        }

        #region Task result class

        private sealed class WorkResult {
            public string ErrorMessage { get; set; }

            public string HostName { get; set; }
        }

        #endregion

        /// <summary>
        /// A null result means no conflict. Otherwise the host's row is found, its IP cell gets the
        /// error marker, the panel shows the same message, and false is returned.
        /// </summary>
        protected override bool OnWorkerCompletedSuccessfully(object result) {
            if (result != null) {
                var workResult = (WorkResult)result;
                DataGridViewCell cell = FindCellByValue(workResult.HostName);
                DataGridViewCell ipCell = _settingsGrid[_ipColumn.Index, cell.RowIndex];
                ipCell.ErrorText = workResult.ErrorMessage;
                DisplayError(workResult.ErrorMessage);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Rows are built from DeployParameters keys, so the host name from OnDoWorkCore should
        /// match a row; if none matches, InvalidOperationException is thrown.
        /// </summary>
        private DataGridViewCell FindCellByValue(string cellValueToFind) {
            foreach (DataGridViewRow row in _settingsGrid.Rows) {
                DataGridViewCell cell = row.Cells[_hostColumn.Index];
                var cellValue = (string)cell.Value;
                if (cellValue.Equals(cellValueToFind)) {
                    return cell;
                }
            }

            throw new InvalidOperationException("Unexpected host name.");
        }

        #endregion

        #region Event handlers

        #region _settingsGrid

        /// <summary>
        /// The rows are rebuilt each time the control is attached to a parent, so the values stored
        /// in CustomProperties are shown again and grid edits that were never saved are dropped.
        /// Detaching (parent null) leaves the grid as it is. The argument order must match the
        /// column order: host, IP, netmask, gateway, DNS.
        /// </summary>
        private void ControlParentChanged(object sender, System.EventArgs e) {
            if (this.Parent == null) {
                return;
            }

            _settingsGrid.Rows.Clear();
            foreach (string host in CommunicationObject.DeployParameters.Keys) {
                var customProperties = CommunicationObject.DeployParameters[host].CustomProperties;
                _settingsGrid.Rows.Add(
                    host,
                    customProperties[StepsCommunicationObject.IpProperty],
                    customProperties[StepsCommunicationObject.NetmaskProperty],
                    customProperties[StepsCommunicationObject.GatewayProperty],
                    customProperties[StepsCommunicationObject.DnsProperty]);
            }
        }

        private void OnSettingsGridCellBeginEdit(object sender, DataGridViewCellCancelEventArgs e) {
            // While a cell is being edited, every navigation flag is raised as true; the second
            // flag is worked out again from validation when the edit ends.
            RaiseNavigationEvent(true, true, true);
        }

        private void OnSettingsGridCellEndEdit(object sender, DataGridViewCellEventArgs e) {
            // ValidateAllCells raises the navigation event itself as well; this call raises it
            // again with the same result.
            RaiseNavigationEvent(true, ValidateAllCells(false), true);
        }

        #endregion

        #endregion

        #region Settings validation

        /// <summary>
        /// Validates all cells and enables/disables Next button accordingly.
        /// </summary>
        /// <returns>True if all cells are valid, otherwise false.</returns>
        private bool ValidateAllCells(bool validateEmptyCells = true) {
            // IP, gateway and DNS share the IP check, and the netmask uses the subnet mask check.
            // Every cell is checked even after a failure, so each bad cell gets its own error text
            // and tooltip.
            bool result = true;
            int[] validatedColumns = new[] {
                _ipColumn.Index, _gatewayColumn.Index, _dnsColumn.Index
            };
            foreach (DataGridViewRow row in _settingsGrid.Rows) {
                foreach (int columnIndex in validatedColumns) {
                    DataGridViewCell cell = row.Cells[columnIndex];
                    if (!ValidateIpCell(cell, validateEmptyCells)) {
                        result = false;
                    }
                }
                DataGridViewCell maskCell = row.Cells[_netmaskColumn.Index];
                if (!ValidateSubnetMaskCell(maskCell, validateEmptyCells)) {
                    result = false;
                }
            }

            // Cell-level errors are in the grid; the panel shows a single summary message, or is
            // cleared when everything is valid.
            if (result) {
                ClearErrors();
            } else {
                DisplayError(Messages.SomeTableValuesAreInvalid);
            }

            RaiseNavigationEvent(true, result, true);

            return result;
        }

        private static bool ValidateIpCell(DataGridViewCell cell, bool errorOnEmpty) {
            return ValidateCell(
                cell,
                Utils.CheckIp,
                Messages.IncorrectIpValue,
                errorOnEmpty);
        }

        private static bool ValidateSubnetMaskCell(DataGridViewCell cell, bool errorOnEmpty) {
            return ValidateCell(
                cell,
                Utils.CheckSubnetMask,
                Messages.IncorrectSubnetMaskValue,
                errorOnEmpty);
        }

        private static bool ValidateCell(
            DataGridViewCell cell,
            Predicate<string> isValueValid,
            string errorMessage,
            bool errorOnEmpty) {
            // Earlier error and tooltip text is cleared first, so a corrected cell loses its
            // marker.
            cell.ErrorText = String.Empty;
            cell.ToolTipText = String.Empty;
            var value = (string)cell.FormattedValue;

            if (Utils.IsNullOrWhitespace(value)) {
                if (errorOnEmpty) {
                    cell.ErrorText = Messages.CellValueEmpty;
                    cell.ToolTipText = Messages.CellValueEmpty;
                    return false;
                }

                return true;
            }
            if (value != null && !isValueValid(value.Trim())) {
                cell.ErrorText = errorMessage;
                cell.ToolTipText = errorMessage;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Trims whitespaces from string values of each grid cell on formatting display value.
        /// </summary>
        private void OnSettingsGridCellFormatting(object sender, DataGridViewCellFormattingEventArgs e) {
            // Host names are read-only keys and are shown without trimming.
            if (e.ColumnIndex == _hostColumn.Index) {
                // Don't validate host names.
                return;
            }

            if (e.Value == null) {
                return;
            }
            var cellValue = (string)e.Value;
            string trimmed = cellValue.Trim();
            if (trimmed.Length < cellValue.Length) {
                e.Value = trimmed;
                e.FormattingApplied = true;
            }
        }

        #endregion
    }
}
