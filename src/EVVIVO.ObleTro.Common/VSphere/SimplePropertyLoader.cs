/*
 * Reads one named property of one vSphere managed object through the service's property collector.
 * LoadProperty builds a filter spec for that object and property. LoadProperties runs
 * RetrievePropertiesEx and follows the continuation tokens. ReadRetrieveResult casts each matching
 * property value to T.
 */
using System.Collections.ObjectModel;
using System.Linq;
using EVVIVO.ObleTro.Common.ErrorHandling;
using VimApi;

namespace EVVIVO.ObleTro.Common.VSphere
{
    public sealed class SimplePropertyLoader
    {
        private readonly VimService _vimService;
        private readonly ServiceContent _serviceContent;

        public SimplePropertyLoader(VimService vimService, ServiceContent serviceContent)
        {
            Invariant.IsNotNull(vimService, "vimService");
            Invariant.IsNotNull(serviceContent, "serviceContent");

            _vimService = vimService;
            _serviceContent = serviceContent;
        }

        public T LoadProperty<T>(ManagedObjectReference managedObjectReference, string propertyName)
        {
            PropertyFilterSpec propertyFilterSpec = CreatePropertyFilterSpec(managedObjectReference, propertyName);

            ReadOnlyCollection<T> loadedProperties = LoadProperties<T>(propertyFilterSpec, propertyName);
            // Single throws unless exactly one value came back, so a missing property or a null
            // first result fails here instead of returning a default.
            return loadedProperties.Single();
        }
        
        private ReadOnlyCollection<T> LoadProperties<T>(PropertyFilterSpec propertyFilterSpec, string propertyString)
        {
            var retVal = new System.Collections.Generic.List<T>();
            var propertyCollector = _serviceContent.propertyCollector;
            // Default RetrieveOptions leave the page size to the server, so results may come back
            // in several pages, each carrying a token for the next one.
            var retrieveResult = _vimService.RetrievePropertiesEx(propertyCollector, new[] { propertyFilterSpec }, new RetrieveOptions());
            if (retrieveResult == null)
                return retVal.AsReadOnly();
                
            retVal.AddRange(ReadRetrieveResult<T>(retrieveResult, propertyString));
            // Pages are read until a result carries no token, and each page is checked by
            // ReadRetrieveResult, which requires non-null objects.
            while (retrieveResult.token != null)
            {
                retrieveResult = _vimService.ContinueRetrievePropertiesEx(propertyCollector, retrieveResult.token);
                retVal.AddRange(ReadRetrieveResult<T>(retrieveResult, propertyString));
            }
            return retVal.AsReadOnly();
        }

        private static ReadOnlyCollection<T> ReadRetrieveResult<T>(RetrieveResult result, string propertyName)
        {
            Invariant.IsNotNull(result, "result");
            Invariant.IsNotNull(result.objects, "result.objects");
            
            var retVal = new System.Collections.Generic.List<T>();
            foreach (var o in result.objects)
            {
                if (o.propSet == null)
                    continue;
                foreach (var prop in o.propSet)
                {
                    if (prop.name == propertyName)
                    {
                        // The value is cast directly to T, so a value of a different runtime type
                        // makes this cast throw.
                        var val = (T) prop.val;
                        retVal.Add(val);                        
                    }
                }
            }
            return retVal.AsReadOnly();
         }

        private static PropertyFilterSpec CreatePropertyFilterSpec(ManagedObjectReference managedObjectReference, string propertyName)
        {
            var objectSpec = new ObjectSpec{ obj = managedObjectReference };
            // The property spec takes its type from the reference itself, so the property path
            // must exist on that managed object type.
            var propertySpec = new PropertySpec{  type = managedObjectReference.type, pathSet = new[] { propertyName } };

            return new PropertyFilterSpec {objectSet = new[] {objectSpec}, propSet = new[] {propertySpec}};
        }
    }
}
