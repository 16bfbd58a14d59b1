using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Host info retrieval class
    /// </summary>
    public class HostObjectProperties : HostObjectInteraction
    {
        // Host configuration
        private const string HostConfig = "config";

        // Host summary path
        private const string Summary = "summary";

        // Computer resource path
        private const string ComputerResource = "parent";

        // Configuration manager path
        private const string ConfigManager = "configManager";

        // Host runtime info path
        private const string RuntimeInfo = "runtime";

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serverObject">ManagedObjectReference instance that 
        /// represents single host in vSphere.</param>
        /// <param name="service">VimService object</param>
        /// <param name="serviceContent">Service context object</param>
        public HostObjectProperties(ManagedObjectReference serverObject, VimService service,
            ServiceContent serviceContent) : base(serverObject, service, serviceContent)
        {
        }

        /// <summary>
        /// Evaluates to hosts configuration information
        /// </summary>
        /// <returns>Host info</returns>
        public HostConfigInfo GetConfigInfo()
        {
            return GetProperty<HostConfigInfo>(HostConfig);
        }

        /// <summary>
        /// Retrieves host info.
        /// </summary>
        /// <returns>Host summary information</returns>
        public HostListSummary GetHostListSummary()
        {
            return GetProperty<HostListSummary>(Summary);
        }

        /// <summary>
        /// Retrieves external resource defined by an associated server object.
        /// </summary>
        /// <returns>Retrieves external objects</returns>
        public ManagedObjectReference GetComputerResource()
        {
            // The parent of a host is read here as its compute resource, that is, the cluster or
            // standalone compute resource.
            return GetProperty<ManagedObjectReference>(ComputerResource);
        }

        /// <summary>
        /// Retrieves configuration manager that can be used to query configuration information on a host.
        /// </summary>
        /// <returns>Host configuration manager</returns>
        public HostConfigManager GetConfigManager()
        {
            return GetProperty<HostConfigManager>(ConfigManager);
        }

        /// <summary>
        /// Retrieves host info.
        /// </summary>
        /// <returns>Host runtime information</returns>
        public HostRuntimeInfo GetRuntimeInfo()
        {
            return GetProperty<HostRuntimeInfo>(RuntimeInfo);
        }

        /// <summary>
        /// Each getter makes a separate server round trip for one property path of this host.
        /// </summary>
        private T GetProperty<T>(string property)
        {
            ObjectSpec objectSpec = ConstructObjectSpec();
            var propertySpec = ConstructPropertySpec(property);

            var filterSpec = new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = new[] { propertySpec }
            };

            var loader = new PropertyLoader(Service, ServiceContent, filterSpec);
            loader.LoadAll();
            return loader.GetObject(ServerObject).GetProperty<T>(property);
        }

        private ObjectSpec ConstructObjectSpec()
        {
            return new ObjectSpec
            {
                obj = ServerObject,
                skip = false,
                selectSet = new SelectionSpec[] { }
            };
        }

        /// <summary>
        /// The HostSystem type restricts the spec to host objects, so ServerObject must be a host.
        /// </summary>
        private static PropertySpec ConstructPropertySpec(string property)
        {
            return new PropertySpec
            {
                type = HostObjectType,
                pathSet = new[] { property }
            };
        }
    }
}
