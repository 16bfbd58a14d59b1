using System.Collections.Generic;
using System.Linq;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Performs server object inspection operation.
    /// </summary>
    public class HostObjectTraversal : HostObjectInteraction
    {
        /// <summary>
        /// Every query starts from the host object given here.
        /// </summary>
        public HostObjectTraversal(VimApi.ManagedObjectReference serverObject, VimApi.VimService service, VimApi.ServiceContent serviceContent)
            : base(serverObject, service, serviceContent)
        {
        }

        public IList<NetworkDescription> GetHostNetworks()
        {
            // reuse start object (but shouldn`t if it is changed latest)
            var oSpec = CreateStartObjectSpec();

            // traversal from host to networks collection
            var networkSpec = new VimApi.TraversalSpec
                                  {
                                      type = HostObjectType,
                                      path = "network",
                                      skip = true
                                  };

            oSpec.selectSet = new VimApi.SelectionSpec[] { networkSpec };

            // property specification to retrieve network properties

            var propSpec = new VimApi.PropertySpec
                               {
                                   type = "Network",       // Collection of networks
                                   pathSet = new[] { "name" } // name of include properties
                               };

            // combine specs to one filter
            // processing events
            var loader = CreatePropertyLoader(oSpec, propSpec);
            loader.LoadAll();

            // A host with no networks is treated as an error rather than returning an empty list.
            if (loader.Objects.Count == 0)
            {
                throw new VCenterException("No networks found on host " + ServerObject.Value);
            }

            // Throws if any network is missing its name property.
            return loader.Objects.Select(obj => new NetworkDescription { Name = obj.GetProperty<string>("name"), ServerObject = obj.mor }).ToList();
        }

        public IList<DatastoreDescription> GetDatastores()
        {
            // reuse start object (but shouldn`t if it is changed latest)
            var oSpec = CreateStartObjectSpec();

            // traversal from host to datastores collection
            var datastoreSpec = new VimApi.TraversalSpec
                                  {
                                      type = HostObjectType,
                                      path = "datastore",
                                      skip = true
                                  };

            oSpec.selectSet = new VimApi.SelectionSpec[] { datastoreSpec };

            // property specification to retrieve datastore properties

            var propSpec = new VimApi.PropertySpec
                               {
                                   type = "Datastore",     // Collection of datastores
                                   pathSet = new[] { "name" } // name of include properties
                               };

            // combine specs to one filter
            // processing events
            var loader = CreatePropertyLoader(oSpec, propSpec);
            loader.LoadAll();

            if (loader.Objects.Count == 0)
            {
                throw new VCenterException("No datastores found on host " + ServerObject.Value);
            }

            return loader.Objects.Select(objContent => new DatastoreDescription { Name = objContent.GetProperty<string>("name"), ServerObject = objContent.mor }).ToList();
        }

        /// <summary>
        /// The host's parent is its compute resource or cluster, and the property spec covers both
        /// types.
        /// </summary>
        public VimApi.ManagedObjectReference GetRootResourcePool()
        {
            // reuse start object (but shouldn`t if it is changed latest)
            var oSpec = CreateStartObjectSpec();

            // traversal host to parent
            var parentSpec = new VimApi.TraversalSpec
                                  {
                                      type = HostObjectType,
                                      path = "parent",
                                      skip = true
                                  };

            oSpec.selectSet = new VimApi.SelectionSpec[] { parentSpec };

            // property specification to retrieve resource pool of compute resource

            var computeResourcePropSpec = new VimApi.PropertySpec
                               {
                                   type = "ComputeResource",
                                   pathSet = new[] { "resourcePool" } // name of include properties
                               };

            var clusterPropSpec = new VimApi.PropertySpec
                                {
                                    type = "ClusterComputeResource",
                                    pathSet = new[] { "resourcePool" }      // name of include properties
                                };

            var loader = CreatePropertyLoader(oSpec, computeResourcePropSpec, clusterPropSpec);
            loader.LoadAll();

            if (loader.Objects.Count == 0)
            {
                throw new VCenterException("Can`t find root ResourcePool of host " + ServerObject.Value);
            }

            // Returns the first match; a host has a single parent, so only one object is expected.
            return loader.Objects.First().GetProperty<VimApi.ManagedObjectReference>("resourcePool");
        }

        public VimApi.ManagedObjectReference FindMachine(string machineName)
        {
            var rootPool = GetRootResourcePool();
            var rpInteraction = new ResourcePoolInteraction(rootPool, Service, ServiceContent);
            var vmFolder = rpInteraction.GetVmFolder();

            // FindChild searches only the direct children of vmFolder, not subfolders, and returns
            // null when nothing has that name.
            return Service.FindChild(ServiceContent.searchIndex, vmFolder, machineName);
        }

        private VimApi.ObjectSpec CreateStartObjectSpec()
        {
            // post state - points to result of FindObject request (host)
            return new VimApi.ObjectSpec
            {
                obj = ServerObject,
                skip = true
            };
        }
    }
}
