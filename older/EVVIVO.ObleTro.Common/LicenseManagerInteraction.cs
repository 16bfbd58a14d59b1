/*
 * Reads the vCenter license list from the LicenseManager object through a property filter run by
 * PropertyLoader. It returns an empty array when no object comes back. It turns a NoPermission
 * fault into a permission-specific VCenterException and wraps any other loader fault.
 */
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class LicenseManagerInteraction
    {
        private const string ObjectType = "LicenseManager";
        private const string LicensesProperty = "licenses";

        private readonly VimService _service;
        private readonly ServiceContent _serviceContent;

        public LicenseManagerInteraction(VimService service,
            ServiceContent serviceContent)
        {
            _service = service;
            _serviceContent = serviceContent;
        }

        public LicenseManagerLicenseInfo[] GetLicenses()
        {
            // Targets only the licenseManager reference from the service content; the empty
            // selectSet means no traversal to other objects.
            var objectSpec = new ObjectSpec()
            { obj = _serviceContent.licenseManager, skip = false, selectSet = new SelectionSpec[0] };
            var property = new PropertySpec() { type = ObjectType, pathSet = new[] { LicensesProperty } };
            var filter = new PropertyFilterSpec()
            { objectSet = new[] { objectSpec }, propSet = new[] { property } };

            var loader = new PropertyLoader(_service, _serviceContent, filter);
            // Results are loaded before Objects is read below.
            loader.LoadAll();

            if (loader.Objects.Count == 0)
            {
                return new LicenseManagerLicenseInfo[0];
            }

            try
            {
                // Only the first returned object is read, since the filter names a single object.
                return loader.Objects.First().GetProperty<LicenseManagerLicenseInfo[]>(LicensesProperty);
            }
            catch (PropertyLoaderException e)
            {
                if (e.Fault is NoPermission)
                {
                    // The original fault is not attached here; other faults below keep it as the
                    // inner exception.
                    throw new VCenterException("Insufficient permissions to access license information");
                }
                throw new VCenterException("Can`t load license information", e);
            }          
        }
    }
}
