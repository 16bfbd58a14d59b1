/*
 * Reads the license list from the vCenter license manager through a property filter on its
 * licenses property, loaded with PropertyLoader. An empty load result yields an empty array, and
 * property faults become VCenterException, with a permission-specific message when the fault is
 * NoPermission.
 */
using System.Linq;
using EVVIVO.ObleTro.Common.VSphere;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
   public class LicenseManagerInteraction
   {
      private const string ObjectType = "LicenseManager";
      private const string LicensesProperty = "licenses";

      private readonly VimService _service;
      private readonly ServiceContent _serviceContent;

      public LicenseManagerInteraction(VimService service, ServiceContent serviceContent)
      {
         _service = service;
         _serviceContent = serviceContent;
      }

      public LicenseManagerLicenseInfo[] GetLicenses()
      {
         // Targets only the license manager object itself; the empty select set means no traversal
         // to other objects.
         var objSpec = new ObjectSpec
         {
            obj = _serviceContent.licenseManager,
            skip = false,
            selectSet = new SelectionSpec[] { }
         };

         var propertySpec = new PropertySpec
         {
            type = ObjectType,
            pathSet = new[] { LicensesProperty }
         };

         var propertyFilterSpec = new PropertyFilterSpec
         {
            objectSet = new[] { objSpec },
            propSet = new[] { propertySpec }
         };

         var loader = new PropertyLoader(_service, _serviceContent, propertyFilterSpec);
         loader.LoadAll();

         // Returns an empty array rather than null when nothing was loaded.
         if (loader.Objects.Count == 0)
         {
            return new LicenseManagerLicenseInfo[] { };
         }

         try
         {
            // Only the first object is read, because the filter names a single object.
            return loader.Objects.First().GetProperty<LicenseManagerLicenseInfo[]>(LicensesProperty);
         }
         catch (PropertyLoaderException err)
         {
            // The NoPermission message carries no inner exception; every other fault is kept as
            // the inner exception.
            if (err.Fault is NoPermission)
            {
               throw new VCenterException("Insufficient permissions to access license information");
            }

            throw new VCenterException("Can`t load license information", err);
         }
      }
   }
}
