/*
 * Finds the virtual machine folder of the datacenter that contains a resource pool. GetVmFolder
 * builds one property collector filter that climbs parent links from the pool, through any
 * enclosing pools, through the cluster or standalone compute resource, and then through folders.
 * It asks only Datacenter objects for their vmFolder property. PropertyLoader runs the query, and
 * exactly one datacenter must come back.
 */
using System.Linq;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common
{
    public class ResourcePoolInteraction
    {
        private readonly VimApi.VimService _service;

        private readonly VimApi.ServiceContent _serviceContent;


        public ResourcePoolInteraction(VimApi.ManagedObjectReference serverObject, VimApi.VimService service, VimApi.ServiceContent serviceContent)
        {
            ServerObject = serverObject;

            _service = service;

            _serviceContent = serviceContent;
        }

        public VimApi.ManagedObjectReference ServerObject { get; private set; }

        public VimApi.ManagedObjectReference GetVmFolder()
        {
            // start from resource pool
            var oSpec = new VimApi.ObjectSpec
                                {
                                    obj = ServerObject,
                                    skip = true
                                };

            // specify another traversal routine
            var tSpec = new VimApi.TraversalSpec
                            {
                                name = "resourcePoolTraversal",
                                type = "ResourcePool",
                                path = "parent",
                                skip = true
                            };

            oSpec.selectSet = new VimApi.SelectionSpec[] { tSpec };  //Must be an array

            // up to ComputeResource or ClusterComputeResource
            var ccrTSpec = new VimApi.TraversalSpec
                               {
                                   type = "ClusterComputeResource",
                                   path = "parent",
                                   skip = true
                               };

            // Same step as the cluster one, for a standalone host's compute resource. Both lead on
            // to the folder traversal.
            var crTSpec = new VimApi.TraversalSpec
                               {
                                   type = "ComputeResource",
                                   path = "parent",
                                   skip = true
                               };

            // Both compute resource kinds are listed because the pool may sit under either a
            // cluster or a standalone host; the traversal refers back to itself by name, so a pool
            // inside other pools is followed up through them.
            tSpec.selectSet = new VimApi.SelectionSpec[] { new VimApi.SelectionSpec { name = "resourcePoolTraversal" }, ccrTSpec, crTSpec };

            // up to Datacenter
            var fTSpec = new VimApi.TraversalSpec
                               {
                                   name = "folderTraversal",
                                   type = "Folder",
                                   path = "parent",
                                   skip = true,
                                   selectSet = new VimApi.SelectionSpec[]
                                                   {
                                                       new VimApi.SelectionSpec
                                                           {
                                                               // A named reference back to this spec, so a chain of
                                                               // nested folders is climbed one parent at a time.
                                                               name = "folderTraversal"
                                                           }
                                                   }
                               };

            // The cluster step holds the folder spec object itself, which defines its name within
            // the filter. The standalone step below reuses that spec only by name.
            ccrTSpec.selectSet = new VimApi.SelectionSpec[] { fTSpec };

            crTSpec.selectSet = new VimApi.SelectionSpec[]
                                    {
                                        new VimApi.SelectionSpec
                                            {
                                                name = "folderTraversal"
                                            }
                                    };

            // get vmFolder property from datacenter
            var pSpec = new VimApi.PropertySpec
                            {
                                type = "Datacenter",
                                pathSet = new[] { "vmFolder" }
                            };

            // combine objSpec, traversalSpec and propSpec
            var fSpec = new VimApi.PropertyFilterSpec
                            {
                                objectSet = new[] { oSpec },
                                propSet = new[] { pSpec }
                            };

            // retrieve VmFolder of datecenter
            var loader = new PropertyLoader(_service, _serviceContent, fSpec);
            loader.LoadAll();

            // Any count other than one fails, including zero when no datacenter is reached.
            if (loader.Objects.Count != 1)
            {
                throw new VCenterException("Failed to retrive VmFolder information");
            }

            // The datacenter is only the holder of vmFolder, so the caller gets the folder
            // reference. If the server reported vmFolder missing, PropertyLoaderException is
            // thrown instead.
            return loader.Objects.First().GetProperty<VimApi.ManagedObjectReference>("vmFolder");
        }
    }
}
