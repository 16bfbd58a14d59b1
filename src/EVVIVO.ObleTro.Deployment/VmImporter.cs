/*
 * Drives an appliance import through the service's OVF manager, using the same descriptor XML and
 * locale for every call. ParseDescription and ValidateHost inspect the descriptor. Import finds
 * the host's root resource pool and that pool's VM folder, builds an import specification from the
 * user's choices, starts the import and then waits on the returned lease until it is ready. Errors
 * reported by the service are raised as LocalizedFaultException carrying the service's faults.
 */
using System;
using System.Linq;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Deployment
{
    /// <summary>
    /// Incapsulates virtual appliance import logic.
    /// </summary>
    public class VmImporter
    {
        private readonly VimApi.VimService _service;
        private readonly VimApi.ServiceContent _serviceContent;
        private readonly string _ovfXml;
        private readonly string _language;
        private const string ErrorImportingMsg = "Error importing VApp";

        /// <summary>
        /// The arguments are stored without any checks.
        /// </summary>
        public VmImporter(VimApi.VimService service, VimApi.ServiceContent serviceContent, string ovf, string language)
        {
            _service = service;
            _serviceContent = serviceContent;
            _ovfXml = ovf;
            _language = language;
        }

        /// <summary>
        /// Parse OVF, check for errors and get information about networks and properties
        /// </summary>
        public VimApi.OvfParseDescriptorResult ParseDescription()
        {
            // Every OVF manager call in this class passes the same locale and an empty deployment
            // option.
            VimApi.OvfParseDescriptorParams parseParams = new VimApi.OvfParseDescriptorParams
            {
                locale = _language,
                deploymentOption = String.Empty
            };

            VimApi.OvfParseDescriptorResult parseResult =
                _service.ParseDescriptor(_serviceContent.ovfManager, _ovfXml, parseParams);

            // A result that contains errors is turned into an exception instead of being returned,
            // so callers only receive descriptors that parsed cleanly.
            if (parseResult.error != null)
            {
                throw new LocalizedFaultException
                          {Faults = parseResult.error.ToList()};
            }

            return parseResult;
        }

        /// <summary>
        /// Check if the host is compatible with the virtual appliance
        /// </summary>
        public VimApi.OvfValidateHostResult ValidateHost(VimApi.ManagedObjectReference host)
        {
            var parseParams = new VimApi.OvfValidateHostParams
            {
                locale = _language,
                deploymentOption = String.Empty
            };

            // Unlike the other calls, this one returns any errors in the result to the caller
            // instead of throwing.
            return _service.ValidateHost(_serviceContent.ovfManager, _ovfXml, host, parseParams);
        }

        public VimApi.HttpNfcLeaseInfo Import(UserInputParams userParameters)
        {
            VimApi.ManagedObjectReference hostMor = userParameters.Host.ServerObjectReference;

            var host = new HostObjectTraversal(hostMor, _service, _serviceContent);
            // The import goes into the host's root resource pool, and that pool's VM folder
            // receives the new machine.
            VimApi.ManagedObjectReference resourcePool = host.GetRootResourcePool();
            VimApi.ImportSpec importSpec = PrepareForImport(userParameters, resourcePool);

            var resourcePoolInteraction = new ResourcePoolInteraction(resourcePool, _service, _serviceContent);
            VimApi.ManagedObjectReference vmFolder = resourcePoolInteraction.GetVmFolder();
            // ImportVApp returns a lease, not a finished machine, so the method then blocks until
            // the lease reports ready or error.
            VimApi.ManagedObjectReference nfcLease = _service.ImportVApp(resourcePool, importSpec, vmFolder, hostMor);

            return WaitForImportComplete(nfcLease);
        }

        /// <summary>
        /// Prepare an ovf for import
        /// </summary>
        private VimApi.ImportSpec PrepareForImport(UserInputParams userParameters, VimApi.ManagedObjectReference resourcePool)
        {
            var parseParams = new VimApi.OvfCreateImportSpecParams();
            parseParams.diskProvisioning = userParameters.Provisioning;
            parseParams.entityName = userParameters.SvmName;
            parseParams.hostSystem = userParameters.Host.ServerObjectReference;
            // ToArray throws if NetworkMaping is null, so it must be set, even to an empty list,
            // and the same holds for CustomProperties below.
            parseParams.networkMapping = userParameters.NetworkMaping.ToArray();

            // Each custom property becomes a key/value pair; for example, the entry "mode" →
            // "fast" becomes key mode with value fast.
            parseParams.propertyMapping = userParameters.CustomProperties
                .Select(kv => new VimApi.KeyValue { key = kv.Key, value = kv.Value })
                .ToArray();

            parseParams.locale = _language;
            parseParams.deploymentOption = String.Empty;

            VimApi.OvfCreateImportSpecResult parseResult =
                _service.CreateImportSpec(_serviceContent.ovfManager, _ovfXml, resourcePool, userParameters.Datastore, parseParams);

            // Here the error array is passed on as it is, whereas ParseDescription copies it to a
            // list.
            if (parseResult.error != null)
            {
                throw new LocalizedFaultException() { Faults = parseResult.error };
            }

            return parseResult.importSpec;
        }

        /// <summary>
        /// Monitor the VM creation process
        /// </summary>
        private VimApi.HttpNfcLeaseInfo WaitForImportComplete(VimApi.ManagedObjectReference nfcLease)
        {
            // A single filter covers the lease's state, error and info properties, so one wait
            // reports a change in any of them.
            VimApi.PropertySpec propSpec =
                new VimApi.PropertySpec { type = "HttpNfcLease", pathSet = new string[] { "state", "error", "info" } };

            using (var stateTracer = new StateChangeTracer(_service, _serviceContent, nfcLease, propSpec))
            {
                stateTracer.InitializeFilter();

                VimApi.HttpNfcLeaseInfo leaseInfo;

                do
                {
                    stateTracer.WaitNextChange();
                    System.Xml.XmlNode[] nodes = stateTracer.GetProperty<System.Xml.XmlNode[]>("state");
                    // The state value is read from the second XML node returned for the property.
                    string stateValue = nodes[1].InnerText;
                    // Only ready and error end the loop; any other state waits for the next
                    // change, and there is no limit on how long.
                    if (stateValue == "ready")
                    {
                        leaseInfo = stateTracer.GetProperty<VimApi.HttpNfcLeaseInfo>("info");
                        break;
                    }
                    if (stateValue == "error")
                    {
                        var ex = new LocalizedFaultException(ErrorImportingMsg);
                        // The lease's own fault is attached to the exception so the caller can see
                        // why the import failed.
                        var fault = stateTracer.GetProperty<VimApi.LocalizedMethodFault>("error");
                        ex.Faults = new[] { fault };
                        throw ex;
                    }
                }
                while (true);

                return leaseInfo;
            }
        } 
    }
}
