/*
 * Walks from a host to related objects with property-collector traversal. Each query starts at the
 * host with skip set and follows one host property, "network", "datastore" or "parent". It then
 * reads properties only from the objects it reaches, and an empty result throws VCenterException.
 * FindMachine chains three steps. It gets the root resource pool, climbs with
 * ResourcePoolInteraction.GetVmFolder to the datacenter's machine folder, and asks the search
 * index for a direct child by name.
 */
using System.Collections.Generic;
using System.Linq;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    public class HostObjectTraversal : HostObjectInteraction
    {
        public HostObjectTraversal(ManagedObjectReference serverObject, VimService service, ServiceContent serviceContent)
            : base(serverObject, service, serviceContent)
        { }

        /// <summary>
        /// Throws when the host has no networks, so callers never get an empty list.
        /// </summary>
        public IList<NetworkDescription> GetHostNetworks()
        {
            ObjectSpec objectSpec = CreateStartObjectSpec();
            // Follows the host's "network" property to each network attached to the host.
            var networkTraversalSpec = new TraversalSpec { type = HostObjectType, path = "network", skip = true };
            objectSpec.selectSet = new SelectionSpec[] { networkTraversalSpec };
            // Only Network objects have a property spec, so each reported object carries just its
            // name.
            var networkPropertySpec = new PropertySpec {type = "Network", pathSet = new[] {"name"}};
            
            PropertyLoader propertyLoader = CreatePropertyLoader(objectSpec, new[] {networkPropertySpec});
            propertyLoader.LoadAll();

            // An empty map here means the traversal reached no network.
            if (propertyLoader.Objects.Count == 0)
            {
                throw new VCenterException("No networks found on host " + ServerObject.Value);
            }

            // Each reached object becomes a description pairing its "name" with its reference.
            return
                propertyLoader.Objects.Select((obj) =>
                                              new NetworkDescription()
                                                  {Name = obj.GetProperty<string>("name"), ServerObject = obj.moid})
                    .ToList();
        }

        public IList<DatastoreDescription> GetDatastores()
        {
            ObjectSpec objectSpec = CreateStartObjectSpec();
            // Same pattern as GetHostNetworks, following "datastore" instead of "network".
            var datastoreTraversalSpec = new TraversalSpec { type = HostObjectType, path = "datastore", skip = true };
            objectSpec.selectSet = new SelectionSpec[] { datastoreTraversalSpec };
            var datastorePropertySpec = new PropertySpec {type = "Datastore", pathSet = new[] {"name"}};

            PropertyLoader propertyLoader = CreatePropertyLoader(objectSpec, new[] { datastorePropertySpec });
            propertyLoader.LoadAll();

            if (propertyLoader.Objects.Count == 0)
            {
                throw new VCenterException("No datastores found on host " + ServerObject.Value);
            }

            return 
                propertyLoader.Objects.Select(objContent => new DatastoreDescription()
                {Name = objContent.GetProperty<string>("name"), ServerObject = objContent.moid}).ToList();
        }

        public ManagedObjectReference GetRootResourcePool()
        {
            ObjectSpec objectSpec = CreateStartObjectSpec();
            // Steps to the host's parent and reads the root pool from either a standalone or a
            // clustered compute resource.
            var rpTraversalSpec = new TraversalSpec { type = HostObjectType, path = "parent", skip = true };
            objectSpec.selectSet = new SelectionSpec[] {rpTraversalSpec};

            // The parent may be either compute resource type, so both get a spec for
            // "resourcePool".
            var compResPropertySpec = new PropertySpec {type = "ComputeResource", pathSet = new[] {"resourcePool"}};
            var ccResPropertySpec = new PropertySpec {type = "ClusterComputeResource", pathSet=new[] { "resourcePool"}};

            PropertyLoader propertyLoader = CreatePropertyLoader(objectSpec, new[] {compResPropertySpec, ccResPropertySpec});
            propertyLoader.LoadAll();

            if(propertyLoader.Objects.Count == 0)
            {
                throw new VCenterException("Can`t find root ResourcePool of host " + ServerObject.Value);
            }

            // A host has one parent, so the first object is taken as the only one.
            return propertyLoader.Objects.First().GetProperty<ManagedObjectReference>("resourcePool");
        }

        /// <summary>
        /// Looks up only direct children of the datacenter's machine folder, so machines in
        /// subfolders are not found; the search index returns null when there is no match.
        /// </summary>
        public ManagedObjectReference FindMachine(string machineName)
        {
            // Costs three server round trips: the root pool query, the datacenter query inside
            // GetVmFolder, then FindChild.
            var resourcePoolInteraction = new ResourcePoolInteraction(GetRootResourcePool(), Service, ServiceContent);
            ManagedObjectReference vmFolder = resourcePoolInteraction.GetVmFolder();

            // The name must match the machine's name exactly as the folder lists it.
            return Service.FindChild(ServiceContent.searchIndex, vmFolder, machineName);
        }

        private ObjectSpec CreateStartObjectSpec()
        {
            // The host itself is skipped, so only the objects reached by traversal are returned.
            return new ObjectSpec {obj = ServerObject, skip = true};
        }
    }
}
