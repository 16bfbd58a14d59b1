/*
 * Shows the metadata of a parsed OVF package as read-only text in a table of labels.
 * SetProductInfo takes the name, version, full version, vendor, annotation, publisher and three
 * size figures from the parse result and passes each to its own public setter. Each setter runs an
 * Invariant check on its value before writing the label text. Byte counts go through one
 * SizeFormatter, built in the constructor from localized unit names. Because the setters are
 * public, a caller can also fill or change single rows.
 */
using System.Text;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Common.Formatting;
using EVVIVO.ObleTro.Gui.Properties;
using VimApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public partial class ProductInfoTable : UserControl
    {
        /// <summary>
        /// Shared by SetImageSize and SetSizeOnDisk; it is created once in the constructor, with
        /// unit names listed from bytes up to gigabytes.
        /// </summary>
        readonly SizeFormatter _sizeFormatter;

        public ProductInfoTable()
        {
            InitializeComponent();
            string[] units = {
                             Resources.UnitsInBytes,
                             Resources.UnitsInKilobytes,
                             Resources.UnitsInMegabytes,
                             Resources.UnitsInGigabytes
                         };
            _sizeFormatter = new SizeFormatter(units);
        }

        public void SetProductInfo(OvfParseDescriptorResult ovfParsed, string publisher, ProductComponent component)
        {
            Invariant.IsNotNull(ovfParsed, "ovfParsed");
            Invariant.IsValidString(publisher, "publisher");

            var productInfo = ovfParsed.productInfo;
            // The sparse deployment size feeds the thin-provisioned figure and the flat size feeds
            // the thick one; both must be positive to pass the checks in SetSizeOnDisk.
            long thinProvisionedSized = ovfParsed.approximateSparseDeploymentSize;
            long thickProvisionedSize = ovfParsed.approximateFlatDeploymentSize;

            // Any component other than FileProtection gets the network protection product name,
            // not only a network one.
            string productName = 
                component == ProductComponent.FileProtection ? 
                Resources.NorvevelFileProtectionProductName : 
                Resources.NorvevelNetworkProtectionProductName;
            SetProductName(productName);
            // The version row shows productInfo.version, while the SVM row shows fullVersion; each
            // must pass IsValidString.
            SetProductVersion(productInfo.version);
            SetSvmVersion(productInfo.fullVersion);

            SetProductVendor(productInfo.vendor);
            SetProductDescription(ovfParsed.annotation);
            SetProductPublisher(publisher);
            SetImageSize(ovfParsed.approximateDownloadSize);

            SetSizeOnDisk(thinProvisionedSized, thickProvisionedSize);
        }

        public void SetProductName(string productName)
        {
            Invariant.IsValidString(productName, "productName");

            _productName.Text = productName;
        }

        public void SetProductVersion(string productVersion)
        {
            Invariant.IsValidString(productVersion, "productVersion");

            _productVersion.Text = productVersion;
        }

        public void SetSvmVersion(string svmVersion)
        {
            Invariant.IsValidString(svmVersion, "svmVersion");

            _svmVersion.Text = svmVersion;
        }

        public void SetProductVendor(string productVendor)
        {
            Invariant.IsValidString(productVendor, "productVendor");

            _productVendor.Text = productVendor;
        }

        public void SetProductDescription(string description)
        {
            Invariant.IsValidString(description, "description");
            
            _productDescription.Text = description;
        }

        public void SetProductPublisher(string publisher)
        {
            Invariant.IsValidString(publisher, "publisher");

            _productPublisher.Text = publisher;
        }

        public void SetImageSize(long imageSize)
        {
            // Zero is rejected as well as negative values, so a download size of 0 fails this
            // check.
            Invariant.IsTrue(imageSize > 0, "imageSize");

            _ovaImageSize.Text = _sizeFormatter.FormatInAppropriateUnits(imageSize);
        }

        public void SetSizeOnDisk(long thinProvisionedSized, long thickProvisionedSize)
        {
            Invariant.IsTrue(thinProvisionedSized > 0, "thinProvisionedSized");
            Invariant.IsTrue(thickProvisionedSize > 0, "thickProvisionedSize");

            string thinSizeValue = _sizeFormatter.FormatInAppropriateUnits(thinProvisionedSized);
            string thickSizeValue = _sizeFormatter.FormatInAppropriateUnits(thickProvisionedSize);

            // The label text becomes two lines: the formatted thin size with the ThinProvisioned
            // resource text in brackets, a line break, then the thick size with ThickProvisioned
            // in brackets.
            var builder = new StringBuilder();
            builder.AppendFormat("{0} ({1})", thinSizeValue, Resources.ThinProvisioned);
            builder.AppendLine();
            builder.AppendFormat("{0} ({1})", thickSizeValue, Resources.ThickProvisioned);
            _sizeOnDisk.Text = builder.ToString();
        }
    }
}
