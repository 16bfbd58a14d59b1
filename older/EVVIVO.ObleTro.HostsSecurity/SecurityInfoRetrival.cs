/*
 * Reads hosts and their virtual machines from a vSphere service and works out which hosts are
 * protected. A container view over every HostSystem under the root folder is the start of a
 * property-collector query that walks from each host to its VMs, fetching host names and the VMs'
 * names, vApp products and running host. The view is destroyed once everything is loaded. Each
 * host is then recorded, and each VM that the checker classifies as a security machine is set as
 * the defender of its running host.
 */
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;
using VimApi;
using VAppProductInfo = VimApi.VAppProductInfo;
using VirtualMachine = EVVIVO.ObleTro.Common.VirtualMachine;

namespace EVVIVO.ObleTro.HostsSecurity
{
    public class SecurityInfoRetrival
    {
        private const string ContainerViewType = "ContainerView";
        private const string HostType = "HostSystem";
        private const string VirtualMachineType = "VirtualMachine";

        private readonly ISecurityChecker _checker = new ProductSecurityChecker();

        public HostsSecurityInfo GetSecurityInfo(VimService service, ServiceContent serviceInfo)
        {
            // Recursive, so hosts in nested folders and clusters are included.
            var containerView = service.CreateContainerView(serviceInfo.viewManager, serviceInfo.rootFolder, new[] { HostType }, true);

            var filterSpec = ConstructFilterSpec(containerView);

            var hostsSecurityInfo = new HostsSecurityInfo();

            var loader = new PropertyLoader(service, serviceInfo, filterSpec);
            try
            {
                // All results are pulled before the view is destroyed; the loop below reads only
                // the loaded copies.
                loader.LoadAll();
            }
            finally
            {
                // The view lives in the session until destroyed; the loaded objects no longer need it.
                service.DestroyView(containerView);
            }

            foreach (var objectContent in loader.Objects)
            {
                switch (objectContent.type)
                {
                    case HostType:
                        hostsSecurityInfo.AddHost(ToHostObject(objectContent));
                        break;
                    case VirtualMachineType:
                        var vm = ToVirtualMachineObject(objectContent);

                        // Inside the switch, continue just moves on to the next object, so a VM
                        // that is not a security machine is dropped.
                        if (!_checker.IsSecurityMachine(vm))
                            continue;

                        hostsSecurityInfo.SetDefender(vm);
                        break;
                    default:
                        // Only the two types named in the filter's property specs are expected
                        // here, so any other type is treated as an error.
                        throw new VCenterException("Unexpected Spec Type " + objectContent.type);
                }
            }

            return hostsSecurityInfo;
        }

        private static PropertyFilterSpec ConstructFilterSpec(ManagedObjectReference contentainerView)
        {
            // skip = true keeps the container view itself out of the results, so only the objects
            // reached by traversal are reported.
            var oSpec = new ObjectSpec
                            {
                                obj = contentainerView,
                                skip = true
                            };

            // Follows the view's "view" property to the hosts it contains; skip = false means
            // those hosts are reported.
            var tSpec = new TraversalSpec
                            {
                                type = ContainerViewType,
                                path = "view",
                                skip = false
                            };

            oSpec.selectSet = new SelectionSpec[] { tSpec };

            // From each host, follows its "vm" property, so each host's virtual machines are
            // reported too.
            var hostTSpec = new TraversalSpec
                        {
                            type = HostType,
                            path = "vm"
                        };

            tSpec.selectSet = new SelectionSpec[] { hostTSpec };

            var hostPropertiesSpec = new PropertySpec
                             {
                                 type = HostType,
                                 all = false
                             };

            hostPropertiesSpec.pathSet = new[] { "name" };

            var vmPropertiesSpec = new PropertySpec
                             {
                                 type = VirtualMachineType,
                                 all = false
                             };

            // runtime.host supplies the host a VM runs on, which becomes the defender map's key.
            vmPropertiesSpec.pathSet = new[] { "name", "config.vAppConfig.product", "runtime.host" };

            var pfSpec = new PropertyFilterSpec();

            pfSpec.objectSet = new[] { oSpec };
            pfSpec.propSet = new[] { hostPropertiesSpec, vmPropertiesSpec };

            return pfSpec;
        }

        private static HostDescription ToHostObject(PropertyLoader.ObjectProps hostObject)
        {
            return new HostDescription
                       {
                           Moid = hostObject.moid.Value,
                           Name = hostObject.GetProperty<string>("name"),
                           ServerObjectReference = hostObject.moid
                       };
        }

        private static VirtualMachine ToVirtualMachineObject(PropertyLoader.ObjectProps virtualMachineContent)
        {
            // Products start empty, so a VM without vApp product data is checked against an empty
            // list and does not count as a security machine.
            var virtualMachine = new VirtualMachine
                                     {
                                         InstalledProducts = new List<VAppProductInfo>(),
                                         ServerObject = virtualMachineContent.moid
                                     };

            foreach (var property in virtualMachineContent.properties)
            {
                switch (property.name)
                {
                    case "name":
                        virtualMachine.Name = (string)property.val;
                        break;
                    case "runtime.host":
                        virtualMachine.HostMoid = ((ManagedObjectReference)property.val).Value;
                        break;
                    case "config.vAppConfig.product":
                        virtualMachine.InstalledProducts = property.val as IList<VAppProductInfo>;
                        break;
                }
            }

            return virtualMachine;
        }
    }
}
