/*
 * A wizard step that lists hosts carrying the protection SVM, so the user can pick which ones to
 * uninstall, reconfigure or update, according to CommunicationObject.Action. The constructor
 * chooses the next step from that action. When the control first gets a parent while its grid is
 * empty, a BackgroundWorker fetches host security info into _hostsSecurity off the UI thread. The
 * completed handler then fills one row per protected host and disables rows whose VM state or
 * product the action does not allow. HandleInput and ExecuteAsync read the checked rows back by
 * column position and look each host up again in _hostsSecurity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Controls;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy;
using EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure;
using EVVIVO.ObleTro.HostsSecurity;
using VimApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Removal
{
    public partial class RemovalHostsControl : WizardStepControl
    {
        /// <summary>
        /// Written on the worker thread in LoadListWorkerDoWork and read on the UI thread only
        /// after the worker completes; null until the first load finishes.
        /// </summary>
        HostsSecurityInfo _hostsSecurity;
        
        public RemovalHostsControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            // Each checkbox change re-evaluates whether Next can be enabled.
            _hostsView.CheckStateChanged += (o, e) => RefreshNextButton();
            // The next step is created here, so an action other than the three handled ones throws
            // while this control is being constructed.
            SetNextStep();
        }

        void SetNextStep()
        {
            switch (CommunicationObject.Action)
            {
                case WizardAction.Uninstall:
                    NextStep = new VShieldUnregisterControl(CommunicationObject, this);
                    break;
                case WizardAction.Reconfigure:
                    NextStep = new KlconfigConnectControl(CommunicationObject, this);
                    break;
                case WizardAction.Update:
                    NextStep = new CommonParametersControl(CommunicationObject, this);
                    break;
                default:
                    throw new NotImplementedException("Unexpected action for this host list type");
            }
        }

        public override string Instructions
        {
            get
            {
                switch (CommunicationObject.Action)
                {
                    case WizardAction.Uninstall:
                        return Resources.HostsToRemoveSvm;
                    case WizardAction.Reconfigure:
                        return Resources.HostsToReconfigure;
                    case WizardAction.Update:
                        return Resources.HostsToUpdate;
                    default:
                        throw new NotImplementedException("Unexpected action for this host list type");
                }
            }
        }

        public override bool HandleInput()
        {
            // A new dictionary is built on each call, so resubmitting drops earlier choices; keys
            // are host names set through the indexer, so a repeated name keeps the last SVM.
            CommunicationObject.MachineChanges = new Dictionary<string, VirtualMachine>();
            var selectedHostIdentifierList = "Selected hosts:" + Environment.NewLine;
            foreach (DataGridViewRow row in _hostsView.Rows)
            {
                // Column 0 holds the checkbox bool (rows are added with false), and column 1 holds
                // the host name that FindHostByName resolves; read-only rows are skipped even when
                // checked.
                if (!row.ReadOnly && (bool)row.Cells[0].Value)
                {
                    HostInfo hostInfo = _hostsSecurity.FindHostByName((string)row.Cells[1].Value);
                    CommunicationObject.MachineChanges[hostInfo.Name] = _hostsSecurity.GetEpSecSvm(hostInfo);
                    selectedHostIdentifierList += (hostInfo.Name + Environment.NewLine);
                }
            }
            Program.Log.WriteMessage(selectedHostIdentifierList, TraceLevel.Debug);
            return true;
        }

        public override void ExecuteAsync()
        {
            // Only Update fills DeployParameters and completes at once; every other action falls
            // back to the base implementation.
            if (CommunicationObject.Action != WizardAction.Update)
            {
              base.ExecuteAsync();
              return;
            }

            CommunicationObject.DeployParameters = new Dictionary<string, UserInputParams>();
            foreach (DataGridViewRow row in _hostsView.Rows)
            {
                if (!row.ReadOnly && (bool)row.Cells[0].Value)
                {
                    HostInfo hostInfo = _hostsSecurity.FindHostByName((string)row.Cells[1].Value);
                    var svm = _hostsSecurity.GetEpSecSvm(hostInfo);
                    // The current SVM name fills both SvmName and OriginalSvmName, so the two
                    // start out equal.
                    string svmname = svm.Name;

                    // installedProductVersion takes the displayed text from column 2, which for
                    // beta products is the formatted beta template rather than the raw
                    // fullVersion.
                    UserInputParams item = new UserInputParams
                    {
                        Host = hostInfo,
                        SvmName = svmname,
                        OriginalSvmName = svmname,
                        CustomProperties = new Dictionary<string, string>(),
                        installedProductVersion = (string) row.Cells[2].Value
                    };

                    // The timezone entry is added only when Program.TzId is non-empty; otherwise
                    // CustomProperties stays empty.
                    if (!string.IsNullOrEmpty(Program.TzId))
                        item.CustomProperties.Add(StepsCommunicationObject.TimezoneProperty, Program.TzId);

                    // Unlike the indexer in HandleInput, Add throws on a second row with the same
                    // host name.
                    CommunicationObject.DeployParameters.Add(hostInfo.Name, item);
                }
            }
            // Completes with an empty array, because this path only collects parameters.
            RaiseCompleteEvent(new String[0]);
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get
            {
                return _errorLayout;
            }
        }

        void ControlParentChanged(object sender, EventArgs e)
        {
            // ParentChanged also fires when the control is detached; nothing is done then.
            if (Parent == null)
            {
                return;
            }

            // The list loads only while the grid is empty, so coming back to this step keeps the
            // existing rows and checks and just refreshes Next; navigation is locked while the
            // worker runs.
            if (_hostsView.Rows.Count == 0)
            {
                RaiseNavigationEvent(false, false, true);
                RaiseLongLoadStarted();
                _loadListWorker.RunWorkerAsync();
            }
            else
            {
                RefreshNextButton();
            }
        }

        void LoadListWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the worker thread's UI culture from Program.Language, so any localized text
            // produced during retrieval matches the interface.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);
            var retrival = new SecurityInfoRetrival();
            _hostsSecurity = retrival.GetSecurityInfo(CommunicationObject.VCenter.Service, CommunicationObject.VCenter.ServiceContent);
            Program.Log.WriteMessage(_hostsSecurity.ToString(), TraceLevel.Debug);
        }

        void LoadListWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Navigation and the long-load indicator are restored before the result is checked, so
            // an error still leaves the wizard usable.
            RaiseNavigationEvent(true, false, true);
            RaiseLongLoadEnded();
            // On failure the error is shown and the grid is left untouched, which is empty after a
            // first load, so a later parent change runs the load again.
            if (e.Error != null)
            {
                DisplayError(e.Error);
                return;
            }

            ClearErrors();
            _hostsView.Rows.Clear();

            
            // For each host, the code finds its SVM VM and takes the protection product info with
            // First, which throws if no installed product matches. It then reads the VM's runtime
            // state through a VmInteraction.
            foreach (var host in _hostsSecurity.GetEpSecProtectedHosts())
            {
                // SVM VM
                var svmVm = _hostsSecurity.GetEpSecSvm(host);
                // SVM VM Product Info
                var productInfo = svmVm.InstalledProducts.First(ProductSecurityChecker.IsEpSecProductInfo);
                VmInteraction interaction = new VmInteraction(CommunicationObject.VCenter.Service, CommunicationObject.VCenter.ServiceContent, svmVm.ServerObject);
                
                VmState state = new VmStateChecker(interaction.GetRuntimeInfo()).GetState();

                int rowIndex = _hostsView.Rows.Add(false, host.Name, GetProductVersionName(productInfo), GetStateName(state));
                // Rows stay visible but are disabled when the action forbids the state or the
                // product; for example, a powered-off SVM is enabled for Uninstall but disabled
                // for Reconfigure, and a beta product is disabled only for Update.
                if (!IsPermissibleState(state) || !IsPermissibleProduct(productInfo))
                {
                    _hostsView.DisableRow(rowIndex);
                }
            }

            // The grid is sorted by host name after filling, so row order does not follow the
            // order returned by GetEpSecProtectedHosts.
            _hostsView.Sort(_hostsView.Columns[1], ListSortDirection.Ascending);
        }

        string GetStateName(VmState state)
        {
            switch (state)
            {
                case VmState.Available:
                    return Resources.VmAvailable;
                case VmState.PoweredOff:
                    return Resources.VmPoweredOff;
                case VmState.Disconnected:
                    return Resources.VmDisconnected;
                default:
                    // Any state other than the three listed throws.
                    throw new NotImplementedException("Unknown vm state");
            }
        }

        string GetProductVersionName(VAppProductInfo productInfo)
        {
            // Beta products show fullVersion wrapped in the beta template; all others show
            // fullVersion as it is.
            return ProductSecurityChecker.IsBetaProductInfo(productInfo)
                       ? String.Format(Resources.ProductBetaVersionInfoTemplate, productInfo.fullVersion)
                       : productInfo.fullVersion;
        }

        bool IsPermissibleState(VmState vmState)
        {
            switch (CommunicationObject.Action)
            {
                case WizardAction.Update:
                case WizardAction.Uninstall:
                    // Update and Uninstall accept both Available and PoweredOff, while Reconfigure
                    // needs Available.
                    return vmState != VmState.Disconnected;
                case WizardAction.Reconfigure:
                    return vmState == VmState.Available;
                default:
                    throw new NotSupportedException("Not supported action.");
            }
        }

        bool IsPermissibleProduct(VAppProductInfo productInfo)
        {
            switch (CommunicationObject.Action)
            {
            case WizardAction.Update:
                  return !ProductSecurityChecker.IsBetaProductInfo(productInfo);
            case WizardAction.Uninstall:
              return true;
            case WizardAction.Reconfigure:
              return true;
            default:
                throw new NotSupportedException("Not supported action.");
            }
        }

        void RefreshNextButton()
        {
            // The second argument enables Next only while at least one checkbox is checked; the
            // other two arguments stay fixed.
            RaiseNavigationEvent(true, _hostsView.AnyCheckBoxChecked(), true);
        }
    }
}
