/*
 * Reads, in one property-collector pass, every host under the root folder and the VMs on each
 * host, then sorts the appliance VMs into a HostsSecurityInfo. A container view over HostSystem
 * objects is the starting point, and the filter traverses from the view to the hosts and from each
 * host along its "vm" list. Each VM is classified by ProductSecurityChecker and attached to its
 * host through its runtime.host reference. The view is destroyed once loading ends, whether or not
 * loading succeeds.
 */
using System;
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;
using VimApi;
using VirtualMachine = EVVIVO.ObleTro.Common.VirtualMachine;

namespace EVVIVO.ObleTro.HostsSecurity
{
	public class SecurityInfoRetrival
	{
		private const string ContainerViewType = "ContainerView";

		private const string HostType = "HostSystem";
		private const string VirtualMachineType = "VirtualMachine";

		public HostsSecurityInfo GetSecurityInfo(VimService service, ServiceContent serviceInfo)
		{
			// The recursive flag makes the view include hosts in nested folders and clusters, not
			// only direct children of the root folder.
			var containerView = service.CreateContainerView(serviceInfo.viewManager, serviceInfo.rootFolder, new[] {HostType}, true);
			var filterSpec =  ConstructFilterSpec(containerView);

			var hostsSecurityInfo = new HostsSecurityInfo();

			var loader = new PropertyLoader(service, serviceInfo, filterSpec);
			try
			{
				// All objects are fetched here, before the view is destroyed; the loop below reads
				// only the loaded copies.
				loader.LoadAll();
			}
			finally
			{
				// The view lives in the session until destroyed; the loaded objects no longer need it.
				service.DestroyView(containerView);
			}

			foreach (var objectInfo in loader.Objects)
			{
				// Only these two types can arrive because the filter's propSet names only
				// HostSystem and VirtualMachine.
				switch (objectInfo.type)
				{
					case HostType:
						hostsSecurityInfo.AddHost(ToHostObject(objectInfo));
						break;
					case VirtualMachineType:
						var vm = ToVirtualMachineObject(objectInfo);

						// The endpoint check runs first, so a VM matching both checks is recorded
						// only as an endpoint appliance. A VM matching neither check is dropped.
						if (ProductSecurityChecker.IsEpSecAppliance(vm))
						{
							hostsSecurityInfo.SetEpSecSvm(vm);
						}
						else if (ProductSecurityChecker.IsNetExtAppliance(vm))
						{
							hostsSecurityInfo.SetNetExtSvm(vm);
						}

						break;
					default:
						throw new VCenterException("Unexpected Spec Type " + objectInfo.type);
				}
			}

			return hostsSecurityInfo;
		}

		private static PropertyFilterSpec ConstructFilterSpec(ManagedObjectReference contentainerView)
		{
			// skip = true keeps the view object itself out of the results; only what the traversal
			// reaches is returned.
			var containerViewSpec = new ObjectSpec
			{
				obj = contentainerView, 
				skip = true
			};

			// skip = false makes the hosts the view holds part of the results.
			var containerViewTraverseSpec = new TraversalSpec
			{
				type = ContainerViewType, 
				path = "view", 
				skip = false
			};

			containerViewSpec.selectSet = new SelectionSpec[] {containerViewTraverseSpec};

			// This follows each host's "vm" property, so the VMs on every host are returned as
			// well.
			var vmTraverseSpec = new TraversalSpec
			{
				type = HostType, 
				path = "vm"
			};

			containerViewTraverseSpec.selectSet = new SelectionSpec[] {vmTraverseSpec};

			var hostPropertiesSpec = new PropertySpec
			{
				type = HostType, 
				all = false, 
				pathSet = new[] {"name", "config.product.fullName"}
			};

			var vmPropertiesSpec = new PropertySpec
			{
				type = VirtualMachineType, 
				all = false, 
				pathSet = new[] {"name", "config.vAppConfig.product", "runtime.host"}
			};

			var filterSpec = new PropertyFilterSpec();
			filterSpec.objectSet = new[] {containerViewSpec};
			filterSpec.propSet = new[] {hostPropertiesSpec, vmPropertiesSpec};

			return filterSpec;
		}

		private static HostInfo ToHostObject(PropertyLoader.ObjectProps hostObject)
		{
			var name = hostObject.GetProperty<string>("name");
			var esxVersion = hostObject.GetProperty<string>("config.product.fullName");
			return new HostInfo(name, esxVersion, hostObject.mor);
		}

		private static VirtualMachine ToVirtualMachineObject(PropertyLoader.ObjectProps virtualMachineContent)
		{
			// InstalledProducts starts as an empty list, so a VM without the vApp product property
			// can still be checked with Any.
			var result = new VirtualMachine
			{
				InstalledProducts = new List<VAppProductInfo>(),
				ServerObject = virtualMachineContent.mor
			};

			foreach (var prop in virtualMachineContent.properties)
			{
				switch (prop.name)
				{
					case "name":
						result.Name = (string) prop.val;
						break;
					case "runtime.host":
						var hostMor = (ManagedObjectReference) prop.val;
						result.Host = hostMor;
						// HostMoid is the key that HostsSecurityInfo matches against HostInfo.Moid
						// to attach the VM to its host.
						result.HostMoid = hostMor.Value;
						break;
					case "config.vAppConfig.product":
						result.InstalledProducts = prop.val as IList<VAppProductInfo>;
						break;
				}
			}

			return result;
		}
	}
}
