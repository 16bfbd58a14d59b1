/*
 * Registers, inspects, updates and removes a network protection service on a server through a
 * single NetExtClient. Register creates a chain of server objects in order: service manager,
 * service, vendor template, one versioned deployment spec per supported host version, service
 * profile, deployment scope, install, then port-group binding. If any step fails, Register undoes
 * the finished steps and rethrows. Every later operation finds the service again by its vendor
 * template id and caches it in _norvevelService. Unregister deletes the same objects in its own
 * order and keeps going past individual WebExceptions.
 */
#define DEBUG

using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt {
    /// <summary>
    /// Component to manage Daldario service insertion.
    /// </summary>
    public sealed class NorvevelServiceInsertionManager {
        private const string ServiceManagerName = "Daldario Network Protection Service Manager";
        private const string ServiceManagerDescription = "Daldario Network Protection Service Manager";
        private const string VendorName = "Daldario Lab ZAO";
        private const string VendorDescription = "Daldario Lab ZAO";
        private const string VendorId = "Daldario";
        private const string ServiceName = "Daldario Network Protection";
        private const string Category = "IDS_IPS";
        private const string AgentName = "dvfilter-daldario-norvevel";
        private const string ServiceProfileName = "Daldario Network Protection Profile";
        private const string ServiceProfileDescription = "Daldario Network Protection Profile";
        /// <summary>
        /// Pause between retries in UpdateServiceProfileBinding. It is multiplied by 1000 for
        /// Thread.Sleep, so 10 gives 10000 ms.
        /// </summary>
        private const int ProfileBindingSleepIntervalSeconds = 10;

        private readonly NetExtClient _netExtClient;
        /// <summary>
        /// MergeAttributes always sends these ahead of the caller's attributes. Nothing removes
        /// duplicates, so a custom "failOpen" key is sent as a second entry rather than replacing
        /// this one.
        /// </summary>
        private readonly Dictionary<string, string> _predefinedAttributes = new Dictionary<string, string> {
            {"failOpen", "true"},
            {"agentName", AgentName}
        };

        /// <summary>
        /// Holds the service once it has been found; a failed lookup or the service's deletion
        /// leaves it null so the next call asks the server again.
        /// </summary>
        private Service _norvevelService;

        public NorvevelServiceInsertionManager(string host, int port, string userName, string password) {
            // Only builds the client. The service lookup waits until the first call that needs it.
            _netExtClient = new NetExtClient(host, port, userName, password);
        }

        /// <summary>
        /// Checks service insertion is supported by host.
        /// </summary>
        /// <returns>True, if service insertion is supported, false otherwise.</returns>
        public bool IsServiceInsertionSupported() {
            return _netExtClient.IsServiceInsertionSupported();
        }

        /// <summary>
        /// Performs vShield netX service registration.
        /// </summary>
        /// <param name="ovfUrl">Location of "vib20://vmware/esxcluster/...vib.file.ovf" to be deployed on ESX hosts.</param>
        /// <param name="clusterMoids">List of vCenter clusters to be protected.</param>
        /// <param name="dvPortGroupMoids">List of VM PortGroups in dVSwith to be bound to service profile.</param>
        /// <param name="customAttributes">List of key-value pairs for custom attributes to be registered.</param>
        public void Register(string ovfUrl, string[] clusterMoids, string[] dvPortGroupMoids, Dictionary<string, string> customAttributes) {
            // All input checks run before any server call, so bad input throws before anything has
            // been created.
            Invariant.IsValidString(ovfUrl, "ovfUrl");
            Invariant.IsNotNull(clusterMoids, "clusterMoids");
            Invariant.IsNotNull(dvPortGroupMoids, "dvPortGroupMoids");
            Invariant.IsNotNull(customAttributes, "customAttributes");

            // Array.ForEach does nothing on an empty array, so empty cluster or port-group lists
            // pass these checks.
            Array.ForEach(clusterMoids, clusterMoid => Invariant.IsValidString(clusterMoid, "clusterMoid"));
            Array.ForEach(dvPortGroupMoids, dvPortGroupMoid => Invariant.IsValidString(dvPortGroupMoid, "dvPortGroupMoid"));
            Array.ForEach(customAttributes.Keys.ToArray(), key => Invariant.IsValidString(key, "attr.Key"));
            Array.ForEach(customAttributes.Values.ToArray(), value => Invariant.IsValidString(value, "value"));

            // These locals stay null until their create call returns. The catch block uses them to
            // undo only the steps that finished.
            ServiceManager serviceManager = null;
            Service service = null;
            VendorTemplate vendorTemplate = null;
            ServiceProfile serviceProfile = null;
            bool serviceDeployed = false;

            try {
                serviceManager = CreateServiceManager();
                service = CreateService(serviceManager, customAttributes);
                vendorTemplate = CreateVendorTemplate(service);

                // SupportedHostVersions is read from AppSettings on each access. One spec is
                // created per entry, e.g. two entries lead to two CreateVersionedDeploymentSpec
                // calls.
                foreach (var hostVersion in SupportedHostVersions) {
                    CreateVersionedDeploymentSpec(ovfUrl, hostVersion, service);
                }

                serviceProfile = CreateServiceProfile(service);
                UpdateDeploymentScope(service.ObjectId, clusterMoids);
                // The install failure is handled in its own try. The repair path can still
                // recover, and the outer catch only sees a failure once repair has given up.
                try {
                    InstallProductService(service.ObjectId);
                } catch (NetExtException e) {
                    // Only error code 1802 with more than one host version triggers the retry with
                    // fewer host versions; any other failure goes straight to the rollback.
                    if (e.ErrorCode == (int)NetExtErrorCode.SpecifiedVersionInVersionedDeploymentSpecIsNotSupported && SupportedHostVersions.Length > 1) {
                        Program.Log.WriteMessage("Trying to repair versioned deployment specs and install service", Logging.TraceLevel.Warning);
                        RepairVersionedDeploymentSpecsAndInstallService(ovfUrl, SupportedHostVersions, service);
                    } else {
                        throw;
                    }
                }
                // Set only after an install has succeeded, through either path. A failed install
                // is therefore not uninstalled, but a failed binding below is.
                serviceDeployed = true;
                // The binding is the last step, so if its retries run out, the whole registration
                // is rolled back, including the uninstall.
                UpdateServiceProfileBinding(serviceProfile.ObjectId, dvPortGroupMoids);
            } catch (Exception) {
                // Rollback runs roughly in reverse creation order. If one of these calls throws,
                // that exception replaces the original and the remaining deletions are skipped.
                if (serviceDeployed) {
                    UninstallProductService(service.ObjectId);
                }
                if (serviceProfile != null) {
                    _netExtClient.DeleteServiceProfile(serviceProfile.ObjectId);
                }
                if (vendorTemplate != null) {
                    _netExtClient.DeleteVendorTemplate(service.ObjectId, vendorTemplate.Id);
                }
                if (service != null) {
                    _netExtClient.DeleteService(service.ObjectId);
                    _norvevelService = null;
                }
                if (serviceManager != null) {
                    _netExtClient.DeleteServiceManager(serviceManager.ObjectId);
                }
                // The bare throw rethrows the original exception with its stack trace after
                // cleanup.
                throw;
            }
        }

        /// <summary>
        /// Sorts the versions as strings and drops the last one each round. It rewrites the specs
        /// for what remains and retries the install. Example: [6.5, 6.0, 5.5] sorts to [5.5, 6.0,
        /// 6.5]. Round one tries [5.5, 6.0], and round two tries [5.5]. If that still fails, the
        /// exception is rethrown because only one version is left. Text ordering means "10.0" sorts
        /// before "6.5". UpdateVersionedDeploymentSpecs finds the service through
        /// TryGetNorvevelService, which depends on the vendor template created earlier in Register.
        /// </summary>
        private void RepairVersionedDeploymentSpecsAndInstallService(string ovfUrl, string[] supportedHostVersions, Service service) {
            List<string> versions = new List<string>(supportedHostVersions);
            versions.Sort();
            while (versions.Count > 1) {
                versions.RemoveAt(versions.Count - 1);
                UpdateVersionedDeploymentSpecs(ovfUrl, versions.ToArray());
                try {
                    InstallProductService(service.ObjectId);
                    break;
                } catch (NetExtException e) {
                    // Any other error code, or a failure on the final single version, ends the
                    // repair. The exception goes back to Register's rollback.
                    if (versions.Count <= 1 || e.ErrorCode != (int)NetExtErrorCode.SpecifiedVersionInVersionedDeploymentSpecIsNotSupported) {
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Performs vShield netX service unregistration.
        /// </summary>
        public void Unregister() {
            // Each teardown step has its own try, so one WebException does not stop the later
            // steps. Exceptions of other types still escape straight away.
            List<Exception> exceptions = new List<Exception>();

            // Not caught: if no service is found, this throws InvalidOperationException before
            // anything is deleted.
            Service norvevelService = GetNorvevelService();
            string norvevelServiceId = norvevelService.ObjectId;
            string serviceProfileId = null;

            try {
                ServiceProfile norvevelServiceProfile = GetNorvevelServiceProfile();
                serviceProfileId = norvevelServiceProfile.ObjectId;
            } catch (WebException e) {
                exceptions.Add(e);
            } catch (InvalidOperationException) {
                // The service has no profile: there is none to delete.
            }

            try {
                // Disables and then uninstalls. See UninstallProductService.
                UninstallProductService(norvevelServiceId);
            } catch (WebException e) {
                exceptions.Add(e);
            }

            try {
                if (serviceProfileId != null) {
                    _netExtClient.DeleteServiceProfile(serviceProfileId);
                }
            } catch (WebException e) {
                exceptions.Add(e);
            }

            try {
                // Uses the vendor template list from the service object resolved at the start. It
                // is not fetched again after the earlier deletions.
                VendorTemplate norvevelVendorTemplate = norvevelService.VendorTemplates.FirstOrDefault(vt => vt.IdFromVendor == VendorId);
                if (norvevelVendorTemplate != null) {
                    string vendorTemplateId = norvevelVendorTemplate.Id;
                    _netExtClient.DeleteVendorTemplate(norvevelServiceId, vendorTemplateId);
                } else {
                    Program.Log.WriteMessage("VendorTemplate not found.", Logging.TraceLevel.Error);
                    // Debug.Assert is compiled only when DEBUG is defined. The #define at the top
                    // of the file keeps this assert active in every build of this file.
                    System.Diagnostics.Debug.Assert(false, "VendorTemplate not found.");
                    // Actually it not a big problem: just skip deleting of the vendor template
                }
            } catch (WebException e) {
                exceptions.Add(e);
            }

            try {
                _netExtClient.DeleteService(norvevelServiceId);
                // Clears the cache only when the delete succeeded. A failed delete leaves the
                // cached service for the next call.
                _norvevelService = null;
            } catch (WebException e) {
                exceptions.Add(e);
            }

            try {
                // The manager id comes from the service object read earlier, so it is still
                // available after the service itself has been deleted.
                string norvevelServiceManagerId = norvevelService.ServiceManager.ObjectId;
                _netExtClient.DeleteServiceManager(norvevelServiceManagerId);
            } catch (WebException e) {
                exceptions.Add(e);
            }

            if (exceptions.Count > 0) {
                // All collected WebExceptions are reported together, only after every step has
                // been tried.
                throw new Common.MultipleErrorsException("Service unregistering failed.", exceptions);
            }
        }

        public void Disable() {
            // Disable, Enable and Update all resolve the service first, so each throws
            // InvalidOperationException when none is registered. Each then makes one client call.
            Service norvevelService = GetNorvevelService();
            string serviceId = norvevelService.ObjectId;
            _netExtClient.DisableService(serviceId);
        }

        public void Enable() {
            Service norvevelService = GetNorvevelService();
            string serviceId = norvevelService.ObjectId;
            _netExtClient.EnableService(serviceId);
        }

        public void Update() {
            Service norvevelService = GetNorvevelService();
            string serviceId = norvevelService.ObjectId;
            _netExtClient.UpdateService(serviceId);
        }

        /// <summary>
        /// Updates list of protected ESX clusters in already registered Daldario service.
        /// A Daldario service must be registered before call.<exception cref="System.ArgumentNullException">clusterMoids is null.</exception>
        /// </summary>
        /// <param name="clusterMoids">New list of protected ESX clusters.</param>
        public void UpdateClusterSet(string[] clusterMoids) {
            Invariant.IsNotNull(clusterMoids, "clusterMoids");

            string serviceId = GetNorvevelServiceId();
            // Sends the given list as the whole deployment scope, replacing the clusters currently
            // in it.
            UpdateDeploymentScope(serviceId, clusterMoids);
        }

        /// <summary>
        /// Updates list of DV port groups bound to the Daldario service profile.
        /// </summary>
        /// <param name="dvPortGroupMoids">List of DV port groups Ids.</param>
        /// <exception cref="System.ArgumentNullException">dvPortGroupMoids is null.</exception>
        public void UpdateDvPortGroupSet(string[] dvPortGroupMoids) {
            Invariant.IsNotNull(dvPortGroupMoids, "dvPortGroupMoids");

            // Throws InvalidOperationException from First if the service has no profile.
            ServiceProfile norvevelServiceProfile = GetNorvevelServiceProfile();
            UpdateServiceProfileBinding(norvevelServiceProfile.ObjectId, dvPortGroupMoids);
        }

        public void UpdateVersionedDeploymentSpecs(string ovfUrl) {
            // Reconciles the server's specs against the current supported host versions.
            UpdateVersionedDeploymentSpecs(ovfUrl, SupportedHostVersions);
        }

        /// <summary>
        /// Brings the server's versioned specs in line with hostVersions. Example: registered [6.0,
        /// 6.5] and requested [6.5, 7.0] give update [6.5], delete [6.0] and create [7.0].
        /// </summary>
        public void UpdateVersionedDeploymentSpecs(string ovfUrl, string[] hostVersions) {
            Invariant.IsValidString(ovfUrl, "ovfUrl");

            Service norvevelService = GetNorvevelService();
            string norvevelServiceId = norvevelService.ObjectId;

            var serviceDeploymentSpec = _netExtClient.GetServiceDeploymentSpec(norvevelServiceId);
            var registeredVersions = serviceDeploymentSpec.VersionedSpecs.Select(spec => spec.HostVersion).ToArray();
            var versionsToCreate = hostVersions.Except(registeredVersions).ToArray();
            var versionsToUpdate = hostVersions.Intersect(registeredVersions).ToArray();
            var versionsToDelete = registeredVersions.Except(hostVersions).ToArray();

            var debugMsg = String.Format("UpdateVersionedDeploymentSpecs:\r\nRegistered versions: [{0}]\r\nVersions to add: [{1}]\r\nVersions to update: [{2}]\r\nVersions to delete: [{3}]",
                String.Join(", ", registeredVersions),
                String.Join(", ", versionsToCreate),
                String.Join(", ", versionsToUpdate),
                String.Join(", ", versionsToDelete));
            Program.Log.WriteMessage(debugMsg, Logging.TraceLevel.Debug);

            // Every existing spec is either updated or deleted. A spec whose version is not in
            // versionsToUpdate is one of the registered-only versions. All updates and deletes
            // finish before any new spec is created.
            foreach (var spec in serviceDeploymentSpec.VersionedSpecs) {
                var containsVersion = versionsToUpdate.Contains(spec.HostVersion);
                if (containsVersion) {
                    // Changes the fetched spec in place and sends it back, so its other fields are
                    // kept as the server returned them.
                    spec.OvfUrl = ovfUrl;
                    _netExtClient.UpdateVersionedDeploymentSpec(spec, norvevelServiceId, spec.Id);
                } else {
                    _netExtClient.DeleteVersionedDeploymentSpec(norvevelServiceId, spec.Id);
                }
            }
            foreach (var version in versionsToCreate) {
                CreateVersionedDeploymentSpec(ovfUrl, version, norvevelService);
            }
        }

        public ConfigurationState GetNorvevelConfigurationState() {
            bool needToUpdateDeploymentSpec;
            // Same check, with the update flag thrown away.
            return GetNorvevelConfigurationState(out needToUpdateDeploymentSpec);
        }

        public ConfigurationState GetNorvevelConfigurationState(out bool needToUpdateDeploymentSpec) {
            // Cleared first so that every early return reports false.
            needToUpdateDeploymentSpec = false;

            Service norvevelService;
            // A cached service is returned without asking the server. NotRegistered is reported
            // only when nothing is cached and the server has no matching service.
            if (!TryGetNorvevelService(out norvevelService)) {
                return ConfigurationState.NotRegistered;
            }
            string serviceId = norvevelService.ObjectId;

            ServiceProfiles serviceProfiles = _netExtClient.GetAllServiceProfiles();
            // Unlike GetNorvevelServiceProfile, a missing profile here gives Corrupted instead of an
            // exception.
            ServiceProfile serviceProfile = serviceProfiles.ProfileCollection.FirstOrDefault(profile => profile.Service.ObjectId == serviceId);
            if (serviceProfile == null) {
                var msg = string.Format("serviceProfile for service {0} not found.", serviceId);
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Error);
                return ConfigurationState.Corrupted;
            }

            string serviceManagerId = norvevelService.ServiceManager.ObjectId;
            ServiceManagers serviceManagers = _netExtClient.GetAllServiceManagers();
            // Compares against the manager id held in the service object. A manager that has
            // disappeared from the server's list gives Corrupted.
            ServiceManager serviceManager = serviceManagers.ServiceManagerCollection.FirstOrDefault(manager => manager.ObjectId == serviceManagerId);
            if (serviceManager == null) {
                var msg = string.Format("serviceManager for service {0} not found.", serviceId);
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Error);
                return ConfigurationState.Corrupted;
            }

            ServiceDeploymentSpec serviceDeploymentSpec = _netExtClient.GetServiceDeploymentSpec(serviceId);
            string[] discoveredHostVersions = serviceDeploymentSpec.VersionedSpecs.Select(spec => spec.HostVersion).ToArray();

            if (discoveredHostVersions.Length == 0) {
                var msg = String.Format("versionedSpec for service {0} not found.", serviceId);
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Error);
                return ConfigurationState.Corrupted;
            }

            // Corrupted only when none of the discovered versions is supported. Partial overlap
            // falls through to the checks below, which only set the flag.
            if (!discoveredHostVersions.Any(version => SupportedHostVersions.Contains(version))) {
                var msg = String.Format("Service deployment spec for service '{0}' does not contains any supported host versions (discovered: [{1}], supported: [{2}])",
                    serviceId, string.Join(", ", discoveredHostVersions), string.Join(", ", SupportedHostVersions));
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Warning);
                return ConfigurationState.Corrupted;
            }

            // Example: discovered [5.1, 6.0] with supported [6.0, 6.5] gives extra [5.1] and
            // missing [6.5]. The flag is set, but the state is still Registered.
            var extraHostVersions = discoveredHostVersions.Except(SupportedHostVersions).ToArray();
            if (extraHostVersions.Length > 0) {
                var msg = String.Format("Service deployment spec for service '{0}' contains unexpected host versions (discovered: [{1}], supported: [{2}])",
                    serviceId, string.Join(", ", discoveredHostVersions), string.Join(", ", SupportedHostVersions));
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Warning);
                needToUpdateDeploymentSpec = true;
            }

            var missingHostVersions = SupportedHostVersions.Except(discoveredHostVersions).ToArray();
            if (missingHostVersions.Length > 0) {
                var msg = String.Format("Service deployment spec for service '{0}' does not contains all supported host versions (discovered: [{1}], supported: [{2}])",
                    serviceId, string.Join(", ", discoveredHostVersions), string.Join(", ", SupportedHostVersions));
                Program.Log.WriteMessage(msg, Logging.TraceLevel.Warning);
                needToUpdateDeploymentSpec = true;
            }

            return ConfigurationState.Registered;
        }

        public string[] GetProtectedClusterMoids() {
            string norvevelServiceId = GetNorvevelServiceId();
            var serviceDeploymentSpec = _netExtClient.GetServiceDeploymentSpec(norvevelServiceId);
            // Reads the scope from the server each time. Nothing is cached here.
            return serviceDeploymentSpec.DeploymentScope.ToArray();
        }

        public string[] GetBoundDvPortGroupMoids() {
            ServiceProfile norvevelServiceProfile = GetNorvevelServiceProfile();
            // Returns the array held by the fetched profile object as is.
            return norvevelServiceProfile.Binding.DvPortGroupMoIds;
        }

        /// <summary>
        /// Returns ovfUrl stored on server.
        /// </summary>
        public string GetOvfUrl() {
            string norvevelServiceId = GetNorvevelServiceId();
            ServiceDeploymentSpec serviceDeploymentSpec = _netExtClient.GetServiceDeploymentSpec(norvevelServiceId);
            // First throws InvalidOperationException when there are no versioned specs. When there
            // are several, only the first one's URL is returned.
            var spec = serviceDeploymentSpec.VersionedSpecs.First();
            // A missing URL is returned as an empty string instead of null.
            return spec.OvfUrl ?? String.Empty;
        }

        private ServiceProfile GetNorvevelServiceProfile() {
            string norvevelServiceId = GetNorvevelServiceId();
            ServiceProfiles serviceProfiles = _netExtClient.GetAllServiceProfiles();
            // Unlike GetNorvevelConfigurationState, a missing profile throws
            // InvalidOperationException from First.
            return serviceProfiles.ProfileCollection.First(profile => profile.Service.ObjectId == norvevelServiceId);
        }

        private string GetNorvevelServiceId() {
            var norvevelService = GetNorvevelService();
            return norvevelService.ObjectId;
        }

        private Service GetNorvevelService() {
            Service service;
            if (!TryGetNorvevelService(out service)) {
                // The message refers to IsNorvevelServiceRegistered; inside this class,
                // GetNorvevelConfigurationState is what reports NotRegistered.
                throw new InvalidOperationException("Daldario service not found. Check this with IsNorvevelServiceRegistered() first.");
            }
            return service;
        }

        /// <summary>
        /// The match is on vendor template IdFromVendor equal to VendorId, not on the service name.
        /// When several services match, the first one wins.
        /// </summary>
        private bool TryGetNorvevelService(out Service service) {
            if (_norvevelService != null) {
                service = _norvevelService;
                return true;
            }

            Services availableServices = _netExtClient.GetAllServices();
            _norvevelService = availableServices.ServiceCollection.FirstOrDefault(
                svc => svc.VendorTemplates.Any(vt => vt.IdFromVendor == VendorId)
            );
            service = _norvevelService;
            return _norvevelService != null;
        }

        /// <summary>
        /// Produces the predefined attributes first and then the caller's, in dictionary
        /// enumeration order, without merging equal keys.
        /// </summary>
        private ServiceAttribute[] MergeAttributes(Dictionary<string, string> customAttributes) {
            List<KeyValuePair<string, string>> allAttributes = new List<KeyValuePair<string, string>>();
            foreach (KeyValuePair<string, string> attr in _predefinedAttributes) {
                allAttributes.Add(new KeyValuePair<string, string>(attr.Key, attr.Value));
            }
            foreach (KeyValuePair<string, string> attr in customAttributes) {
                allAttributes.Add(new KeyValuePair<string, string>(attr.Key, attr.Value));
            }

            return allAttributes.Select(attr => new ServiceAttribute { Key = attr.Key, Value = attr.Value }).ToArray();
        }

        private ServiceManager CreateServiceManager() {
            var serviceManager = new ServiceManager {
                Name = ServiceManagerName,
                Description = ServiceManagerDescription,
                ObjectType = "ServiceManager"
            };

            // Type, ObjectId and Revision are set on the local object only after the create call.
            // The returned manager can then be embedded in CreateService's request and later
            // compared by ObjectId.
            string objectId = _netExtClient.CreateServiceManager(serviceManager);
            serviceManager.Type = new Model.Type {TypeName = "ServiceManager"};
            serviceManager.ObjectId = objectId;
            serviceManager.Revision = "0";

            return serviceManager;
        }

        private Service CreateService(ServiceManager serviceManager, Dictionary<string, string> customAttributes) {
            var service = new Service {
                Type = new Model.Type {TypeName = "Service"},
                Name = ServiceName,
                ObjectType = "Service",
                Category = Category,
                ServiceManager = serviceManager,
                Attributes = MergeAttributes(customAttributes)
            };

            // Only the returned id is copied back. Register later uses this object's ObjectId for
            // every dependent call and for rollback.
            string objectId = _netExtClient.CreateService(service);
            service.ObjectId = objectId;

            return service;
        }

        private VendorTemplate CreateVendorTemplate(Service service) {
            var vendorTemplate = new VendorTemplate {
                Name = VendorName,
                Description = VendorDescription,
                IdFromVendor = VendorId,
                VendorAttributes = new VendorAttributes {
                    Attribute = new[] {
                        new VendorAttribute {
                            Key = "KL_Fake_Attribute",
                            Value = "KL_Fake_Value"
                        }
                    }
                }
            };

            string vendorTemplateId = _netExtClient.CreateVendorTemplate(vendorTemplate, service.ObjectId);
            vendorTemplate.Id = vendorTemplateId;

            return vendorTemplate;
        }

        private VersionedDeploymentSpec CreateVersionedDeploymentSpec(string ovfUrl, string hostVersion, Service service) {
            var versionedDeploymentSpec = new VersionedDeploymentSpec {
                HostVersion = hostVersion,
                VmciEnabled = "true",
                OvfUrl = ovfUrl
            };

            // The returned id is stored on the object, but Register does not keep these specs.
            // Later changes go through GetServiceDeploymentSpec instead.
            string versionedDeploymentSpecId = _netExtClient.CreateVersionedDeploymentSpec(versionedDeploymentSpec, service.ObjectId);
            versionedDeploymentSpec.Id = versionedDeploymentSpecId;

            return versionedDeploymentSpec;
        }

        private ServiceProfile CreateServiceProfile(Service service) {
            var serviceProfile = new ServiceProfile {
                Type = new Model.Type {TypeName = "ServiceProfile"},
                Name = ServiceProfileName,
                Description = ServiceProfileDescription,
                Service = new Service {ObjectId = service.ObjectId}
            };

            string objectId = _netExtClient.CreateServiceProfile(serviceProfile);
            serviceProfile.ObjectId = objectId;

            return serviceProfile;
        }

        private void UpdateDeploymentScope(string serviceId, string[] clusterMoids) {
            // Wraps the cluster ids. The server call replaces the scope with exactly this set.
            var deploymentScope = new DeploymentScope(clusterMoids);
            _netExtClient.UpdateDeploymentScope(deploymentScope, serviceId);
        }

        private void UpdateServiceProfileBinding(string serviceProfileId, string[] dvPortGroupMoids) {
            // Retries only HTTP 400 responses, at most 5 attempts in total. Failures one to four
            // sleep for 10 s each, and the fifth rethrows, so the longest wait is 40 s.
            var serviceProfileBinding = new ServiceProfileBinding {DvPortGroupMoIds = dvPortGroupMoids};
            
            var maxRetryCount = 5;
            while (true) {
                try {
                    _netExtClient.UpdateServiceProfileBinding(serviceProfileBinding, serviceProfileId);
                    break;
                } catch (WebException e) {
                    var errorResponse = e.Response as HttpWebResponse;
                    // A WebException without an HTTP response, or with any other status, is
                    // rethrown at once without a retry.
                    if (errorResponse == null || errorResponse.StatusCode != HttpStatusCode.BadRequest) {
                        throw;
                    }
                    Program.Log.WriteException(e);

                    --maxRetryCount;
                    if (maxRetryCount > 0) {
                        Program.Log.WriteMessage("Error occured while updating profile bindings. Wait " + ProfileBindingSleepIntervalSeconds +
                            " seconds and try again (" + maxRetryCount + " tries left).", Logging.TraceLevel.Debug);
                        Thread.Sleep(ProfileBindingSleepIntervalSeconds * 1000);
                    } else {
                        Program.Log.WriteMessage("Failed to update profile bindings.", Logging.TraceLevel.Error);
                        throw;
                    }
                }
            }
        }

        private void InstallProductService(string productServiceId) {
            _netExtClient.InstallService(productServiceId);
        }

        private void UninstallProductService(string serviceId) {
            // Disables before uninstalling. Both Register's rollback and Unregister use this pair.
            _netExtClient.DisableService(serviceId);
            _netExtClient.UninstallService(serviceId);
        }

        public static string[] SupportedHostVersions {
            // Read fresh on every access, so a changed setting affects the next Register,
            // reconciliation or state check.
            get { return AppSettings.SupportedHostVersions; }
        }
    }
}
