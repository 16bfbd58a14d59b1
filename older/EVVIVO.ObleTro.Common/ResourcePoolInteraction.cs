/*
 * Finds the VM folder of the datacenter above a given resource pool, using one property collector
 * query that walks parent links. The traversal climbs through nested pools to the owning cluster
 * or compute resource, then through folders. Only Datacenter has a property spec, and exactly one
 * returned object is required before its vmFolder is read.
 */
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class ResourcePoolInteraction
    {
        private readonly VimService _service;
        private readonly ServiceContent _serviceContent;

        public ResourcePoolInteraction(ManagedObjectReference serverObject, VimService service, ServiceContent serviceContent)
        {
            ServerObject = serverObject;
            _service = service;
            _serviceContent = serviceContent;
        }

        public ManagedObjectReference ServerObject { get; private set; }

        public ManagedObjectReference GetVmFolder()
        {
            // Skip is true, so the pool itself is not among the returned objects.
            var objectSpec = new ObjectSpec {obj = ServerObject, skip = true};
            var rpTraversalSpec = new TraversalSpec() {name = "resourcePoolTraversal", type = "ResourcePool", path = "parent", skip = true};
            objectSpec.selectSet = new SelectionSpec[] {rpTraversalSpec};

            var ccrTraversalSpec = new TraversalSpec {type = "ClusterComputeResource", path = "parent", skip = true};
            var crTraversalSpec = new TraversalSpec {type = "ComputeResource", path = "parent", skip = true};
            // The named spec refers to itself, so pools nested to any depth are followed.
            rpTraversalSpec.selectSet = new SelectionSpec[] {new SelectionSpec {name = "resourcePoolTraversal"}, ccrTraversalSpec, crTraversalSpec};

            // A named, self-referencing spec climbs any number of nested folders. The compute
            // resource branch below refers to it by name only, relying on this full definition
            // inside the same filter.
            var folderTraversalSpec = new TraversalSpec {name = "folderTraversal", type = "Folder", path="parent", skip=true, 
                                        selectSet = new[] {new SelectionSpec {name = "folderTraversal"}}};
            ccrTraversalSpec.selectSet = new SelectionSpec[] { folderTraversalSpec };
            crTraversalSpec.selectSet = new SelectionSpec[] { new SelectionSpec { name = "folderTraversal" } };

            // Datacenter is the only type listed, and the only property requested is vmFolder.
            var propertySpec = new PropertySpec {type = "Datacenter", pathSet = new[] {"vmFolder"}};

            var propFilterSpec = new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = new[] { propertySpec }
            };

            var propertyLoader = new PropertyLoader(_service, _serviceContent, propFilterSpec);
            propertyLoader.LoadAll();

            // Any count other than one, including zero, raises VCenterException.
            if (propertyLoader.Objects.Count != 1)
            {
                throw new VCenterException("Failed to retrive VmFolder information");
            }

            // Returns a reference to the folder, not to the datacenter.
            return propertyLoader.Objects.First().GetProperty<ManagedObjectReference>("vmFolder");
        }
    }
}
