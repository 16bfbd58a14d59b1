using System;
using System.Collections.Generic;
using System.Linq;
using VimApi;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.VSphere
{
    /// <summary>
    /// Provides helper methods that allow to find some Vi objects through VIM inventory.
    /// </summary>
    public sealed class InventoryNavigator
    {
        private const string NamePropertyName = "name"; // DynamicProperty.name
        private readonly VimService _vimService;
        private readonly ServiceContent _serviceContent;

        /// <summary>
        /// Creates inventory navigator.
        /// </summary>
        /// <param name="vimService">VimService instance.</param>
        /// <param name="serviceContent">ServiceContent instance.</param>
        public InventoryNavigator(VimService vimService, ServiceContent serviceContent)
        {
            Invariant.IsNotNull(vimService, "vimService");
            Invariant.IsNotNull(serviceContent, "serviceContent");

            _vimService = vimService;
            _serviceContent = serviceContent;
        }

        /// <summary>
        /// Finds an ancestor (parent, or parent's parent, or parent's parent's parent, ...) object
        /// by name of its Vi type. Returns ManagedObjectInfo containing reference of the first
        /// matching object.
        /// </summary>
        /// <param name="sourceObject">Managed object reference of object to start search from.</param>
        /// <param name="parentObjectTypeName">Name of parent object Vi type reference to.</param>
        /// <returns>ManagedObjectInfo instance, containing reference to found object and its name.</returns>
        public ManagedObjectInfo FindParentByType(ManagedObjectReference sourceObject, string parentObjectTypeName)
        {
            PropertyFilterSpec filterSpec = CreateFindParentByTypeFilterSpec(sourceObject, parentObjectTypeName);
            return LoadObject(filterSpec);
        }

        private ManagedObjectInfo LoadObject(PropertyFilterSpec propertyFilterSpec)
        {
            IEnumerable<ManagedObjectInfo> loadedObjects = LoadObjects(propertyFilterSpec);
            // First throws when the search finds no match; of several matches the first is taken.
            return loadedObjects.First();
        }

        private IEnumerable<ManagedObjectInfo> LoadObjects(PropertyFilterSpec propertyFilterSpec)
        {
            var result = new List<ManagedObjectInfo>();
            // Results can come in pages; a non-null token means more pages follow.
            RetrieveResult retrieveResult = _vimService.RetrievePropertiesEx(
                _serviceContent.propertyCollector,
                new[] { propertyFilterSpec },
                new RetrieveOptions());

            if (retrieveResult == null)
            {
                return result.AsReadOnly();
            }

            result.AddRange(ReadRetrieveResult(retrieveResult, NamePropertyName));

            while (retrieveResult.token != null)
            {
                retrieveResult = _vimService.ContinueRetrievePropertiesEx(
                    _serviceContent.propertyCollector,
                    retrieveResult.token);
                result.AddRange(ReadRetrieveResult(retrieveResult, NamePropertyName));
            }

            return result.AsReadOnly();
        }

        /// <summary>
        /// Only objects that report the requested property become entries; the property value is
        /// taken as the object's name.
        /// </summary>
        private static IEnumerable<ManagedObjectInfo> ReadRetrieveResult(RetrieveResult result, string propertyName)
        {
            Invariant.IsNotNull(result, "result");
            Invariant.IsNotNull(result.objects, "result.objects");

            var list = new List<ManagedObjectInfo>();
            foreach (ObjectContent objectContent in result.objects)
            {
                if (objectContent.propSet == null)
                {
                    continue;
                }

                foreach (DynamicProperty dynamicProperty in objectContent.propSet)
                {
                    if (dynamicProperty.name == propertyName)
                    {
                        string objectName = (string)dynamicProperty.val;
                        list.Add(new ManagedObjectInfo(objectContent.obj, objectName, null));
                    }
                }
            }

            return list.AsReadOnly();
        }

        /// <summary>
        /// Builds a spec that walks the parent chain from the source object and returns the name of
        /// every ancestor of the requested type.
        /// </summary>
        private static PropertyFilterSpec CreateFindParentByTypeFilterSpec(ManagedObjectReference sourceObject, string parentObjectTypeName)
        {
            // Spec for source object
            var objectSpec = new ObjectSpec
            {
                obj = sourceObject,
                skip = true,
                skipSpecified = true
            };

            // Spec for its parents
            var traversalSpec = new TraversalSpec
            {
                name = "parentTraversal",
                type = "ManagedEntity",
                path = "parent",
                selectSet = new[]
                {
                    new SelectionSpec()
                    {
                        // Refers back to this traversal by name, so the walk repeats up through
                        // each parent until the root.
                        name = "parentTraversal"
                    }
                }
            };

            // Without this selection only the source object would be examined, and no ancestors
            // would be found.
            objectSpec.selectSet = new[] { traversalSpec };

            // searching for requested type and evaluating name property
            var propSpec = new PropertySpec
            {
                type = parentObjectTypeName,
                pathSet = new[] { NamePropertyName }
            };

            return new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = new[] { propSpec }
            };
        }
    }
}
