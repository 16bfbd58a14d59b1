/*
 * Final wizard step that, while loading, reads security information for every host through the
 * vCenter connection held in CommunicationObject. It lists each host that has at least one of the
 * two SVM kinds installed, with their product versions, in a read-only grid. When no host
 * qualifies, the grid stays empty and the "no SVM found" label is made visible.
 */
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.HostsSecurity;

namespace EVVIVO.ObleTro.Gui.WizardSteps.SvmList
{
    public partial class SvmVersionListControl : WizardStepControl
    {
        /// <summary>
        /// A placeholder shown in a version cell when that product is absent; comparing against it
        /// also decides whether a row is added.
        /// </summary>
        private const string NoVersion = "—";


        public SvmVersionListControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            // The designer centres only the cell styles of these columns, so their headers are
            // centred here to match.
            _epSecVersionColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
            _netExtVersionColumn.HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }
        
        public override string Instructions
        {
            get { return Resources.SvmVersionsSubheader; }
        }

        public override bool IsLastStep
        {
            get { return true; }
        }

        /// <summary>
        /// Runs on the UI thread during load and needs CommunicationObject.VCenter, which
        /// ConnectControl sets on a successful connect.
        /// </summary>
        protected override void OnLoad(System.EventArgs e)
        {
            base.OnLoad(e);

            var vcenter = CommunicationObject.VCenter;
            var securityInfoRetriver = new SecurityInfoRetrival();

            var hostsSecurityInfo = securityInfoRetriver.GetSecurityInfo(vcenter.Service, vcenter.ServiceContent);
            Program.Log.WriteMessage(hostsSecurityInfo.ToString(), Logging.TraceLevel.Debug);

            var allHosts = hostsSecurityInfo.GetAllHosts();

            foreach (var host in allHosts)
            {
                string epSecVersion = NoVersion;
                string netExtVersion = NoVersion;

                if (hostsSecurityInfo.IsEpSecSvmInstalled(host))
                {
                    var epsecVm = hostsSecurityInfo.GetEpSecSvm(host);
                    // An installed result is taken to mean a matching product entry exists; First
                    // throws InvalidOperationException when none matches.
                    var epSecProduct = epsecVm.InstalledProducts.First(ProductSecurityChecker.IsEpSecProductInfo);
                    epSecVersion = epSecProduct.fullVersion;
                }

                if (hostsSecurityInfo.IsNetExtSvmInstalled(host))
                {
                    var netExtVm = hostsSecurityInfo.GetNetExtSvm(host);
                    var netExtProduct = netExtVm.InstalledProducts.First(ProductSecurityChecker.IsNetExtProductInfo);
                    netExtVersion = netExtProduct.fullVersion;
                }

                // A host is listed when either version is known. For example, a host with only a
                // NetExt SVM gets the row host, "—", and the NetExt version.
                bool rowIsNeeded = (epSecVersion != NoVersion) || (netExtVersion != NoVersion);

                if (rowIsNeeded)
                {
                    _svmTable.Rows.Add(host, epSecVersion, netExtVersion);
                }
            }

            // The label is shown only when the loop added no rows, either because there are no
            // hosts or because none has an SVM.
            if (_svmTable.Rows.Count == 0)
            {
                _noSvmFoundLabel.Visible = true;
            }
        }
    }
}
