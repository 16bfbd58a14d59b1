using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.Tar;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.HostsSecurity;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    /// <summary>
    /// Deploy and Update step that takes the appliance's OVA file, checks the package, has vCenter
    /// parse its OVF descriptor and shows the product it holds. On success it stores the analyzer,
    /// the importer and the parsed descriptor for the later steps.
    /// </summary>
    public partial class OvaControl : WizardStepControl
    {
        public OvaControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();
            UseDefaultExecuteAsyncImplementation = true;
            NextStep = new EulaControl(communication, this);
        }

        public override string Instructions
        {
            get { return Resources.SelectOva; }
        }

        protected override TableLayoutPanel ErrorPanel
        {
            get { return _errorPanel; }
        }

        public override bool HandleInput()
        {
            ClearErrors();
            _productInfoTable.Visible = false;

            var path = _ovaPathTextBox.Text.Trim();
            if (path.Length == 0)
            {
                DisplayError(Messages.MustSpecifyValue);
                return false;
            }

            if (!File.Exists(path))
            {
                DisplayError(Messages.FileNotFound);
                return false;
            }

            DoWorkCoreArgument = path;
            return true;
        }

        protected override void OnDoWorkCore(object sender, DoWorkEventArgs e)
        {
            var path = (string)e.Argument;
            Program.Log.WriteMessage("OVA file: " + path, TraceLevel.Debug);

            OvaAnalyzer analyzer;
            try
            {
                analyzer = new OvaAnalyzer(path);
            }
            catch (UnauthorizedAccessException)
            {
                e.Result = Messages.FileAccessDenied;
                return;
            }
            catch (OvaFormatException)
            {
                e.Result = Messages.NotSupportedOvaImage;
                return;
            }
            catch (Exception ex)
            {
                if (!(ex is OvaCorruptedException || ex is TarFormatException || ex is TarCorruptedException))
                {
                    throw;
                }
                Program.Log.WriteException(ex, "OVA file is corrupted");
                e.Result = Messages.OvaImageCorrupted;
                return;
            }

            VmImporter importer;
            VimApi.OvfParseDescriptorResult parsed;
            string error;
            try
            {
                var vCenter = CommunicationObject.VCenter;
                importer = new VmImporter(vCenter.Service, vCenter.ServiceContent, analyzer.OvfContents, vCenter.Locale);
                parsed = importer.ParseDescription();
                error = CheckProduct(parsed.productInfo);
            }
            catch
            {
                analyzer.Dispose();
                throw;
            }

            // A package that is not taken is closed at once; the one taken stays open for the upload.
            if (error != null)
            {
                analyzer.Dispose();
                e.Result = error;
                return;
            }

            if (CommunicationObject.OvaAnalyzer != null)
            {
                CommunicationObject.OvaAnalyzer.Dispose();
            }
            CommunicationObject.OvaAnalyzer = analyzer;
            CommunicationObject.Importer = importer;
            CommunicationObject.OvfParsed = parsed;
        }

        /// <summary>Null when the image holds this build's endpoint protection, else the message why not.</summary>
        private static string CheckProduct(VimApi.VAppProductInfo productInfo)
        {
            if (productInfo == null || !ProductSecurityChecker.IsEpSecProductInfo(productInfo))
            {
                return Messages.EndpointSecurityComponentExpected;
            }

            if (ProductSecurityChecker.IsBetaProductInfo(productInfo) != Program.IsBeta)
            {
                return Program.IsBeta
                    ? Messages.ReleaseProductImageIsNotSupportedInBeta
                    : Messages.BetaProductImageIsNotSupportedInRelease;
            }

            return null;
        }

        protected override bool OnWorkerCompletedSuccessfully(object result, out List<string> warnings)
        {
            warnings = new List<string>();

            var errorMessage = (string)result;
            if (errorMessage != null)
            {
                DisplayError(errorMessage);
                return false;
            }

            var analyzer = CommunicationObject.OvaAnalyzer;
            _productInfoTable.SetProductInfo(
                CommunicationObject.OvfParsed,
                analyzer.ContainsCertificate ? analyzer.Publisher : Resources.NoCertificatePresent,
                ProductComponent.FileProtection);
            _productInfoTable.SetImageSize(analyzer.OvaFileSize);
            _productInfoTable.Visible = true;
            return true;
        }

        private void OnBrowseClick(object sender, EventArgs e)
        {
            using (var dialog = new OpenFileDialog())
            {
                dialog.Title = Resources.SelectOva;
                dialog.Filter = Resources.OvfFileFilter;
                dialog.FileName = _ovaPathTextBox.Text;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    _ovaPathTextBox.Text = dialog.FileName;
                }
            }
        }

        private void OnPathChanged(object sender, EventArgs e)
        {
            ClearErrors();
            _productInfoTable.Visible = false;
        }
    }
}
