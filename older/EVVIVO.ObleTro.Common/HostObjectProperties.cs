/*
 * Reads single properties of a host through the property collector. HostObjectInteraction holds
 * the host reference, the service and the service content that its subclasses share, and turns an
 * object spec plus property specs into a PropertyLoader. HostObjectProperties builds a filter that
 * selects only the host and one property path. It loads every page, looks the host up by its
 * reference value and casts the value to the type the getter asks for. Each public getter maps to
 * one path constant and does nothing more.
 */
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Base for helpers bound to one host object and one service session.
    /// </summary>
    public class HostObjectInteraction
    {
        /// <summary>
        /// Used as the type in property and traversal specs, so the server object passed in must be
        /// a host for its paths to resolve.
        /// </summary>
        protected const string HostObjectType = "HostSystem";
        protected readonly VimService Service;
        protected readonly ServiceContent ServiceContent;

        protected HostObjectInteraction(ManagedObjectReference serverObject, VimService service, ServiceContent serviceContent)
        {
            ServerObject = serverObject;
            Service = service;
            ServiceContent = serviceContent;
        }

        public ManagedObjectReference ServerObject { get; private set; }

        /// <summary>
        /// The loader comes back unloaded, so callers must run LoadAll or LoadChunk before reading
        /// Objects, or Objects fails on its null map.
        /// </summary>
        protected PropertyLoader CreatePropertyLoader(ObjectSpec objectSpec, PropertySpec[] propSpecs)
        {
            var propertyFilterSpec = new PropertyFilterSpec {objectSet = new[] {objectSpec}, propSet = propSpecs};
            return new PropertyLoader(Service, ServiceContent, propertyFilterSpec);
        }
    }

    public class HostObjectProperties : HostObjectInteraction
    {
        private const string HostConfig = "config";
        private const string Summary = "summary";
        /// <summary>
        /// The host's parent is its compute resource, so this path reads that reference.
        /// </summary>
        private const string ComputerResource = "parent";
        private const string ConfigManager = "configManager";
        private const string RuntimeInfo = "runtime";

        public HostObjectProperties(ManagedObjectReference serverObject, VimService service, ServiceContent serviceContent)
            : base(serverObject, service, serviceContent)
        {
        }

        public HostConfigInfo GetConfigInfo()
        {
            return GetProperty<HostConfigInfo>(HostConfig);
        }

        public HostListSummary GetHostListSummary()
        {
            return GetProperty<HostListSummary>(Summary);
        }

        public ManagedObjectReference GetComputerResource()
        {
            return GetProperty<ManagedObjectReference>(ComputerResource);
        }

        public HostConfigManager GetConfigManager()
        {
            return GetProperty<HostConfigManager>(ConfigManager);
        }

        public HostRuntimeInfo GetRuntimeInfo()
        {
            return GetProperty<HostRuntimeInfo>(RuntimeInfo);
        }

        /// <summary>
        /// Each getter makes its own round trip to the server; nothing is cached between calls.
        /// </summary>
        private T GetProperty<T>(string property)
        {
            ObjectSpec objectSpec = ConstructObjectSpec();
            PropertySpec propertySpec = ConstructPropertySpec(property);

            // Builds the same single-object filter that CreatePropertyLoader would, with one path
            // in it.
            var propertyFilterSpec = new PropertyFilterSpec {objectSet = new[] {objectSpec}, propSet = new[] {propertySpec}};

            var propertyLoader = new PropertyLoader(Service, ServiceContent, propertyFilterSpec);
            propertyLoader.LoadAll();
            // Throws if the host is not returned or the property is reported missing.
            PropertyLoader.ObjectProps content = propertyLoader.GetObject(ServerObject);

            // T must match what the server returns for the path, for example HostConfigInfo for
            // "config".
            return content.GetProperty<T>(property);
        }

        private ObjectSpec ConstructObjectSpec()
        {
            // Skip is false so the host itself is reported, and the empty selection set means no
            // traversal, so at most the host comes back.
            return new ObjectSpec
            {
                obj = ServerObject,
                skip = false,
                selectSet = new SelectionSpec[0],
            };
        }

        private static PropertySpec ConstructPropertySpec(string property)
        {
            return new PropertySpec
            {
                type = HostObjectType,
                pathSet = new[] {property}
            };
        }
    }
}
