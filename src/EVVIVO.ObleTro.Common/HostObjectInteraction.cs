using System;
using VimApi;

namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Represents basic host state manipulation
    /// </summary>
    public class HostObjectInteraction
    {
        /// <summary>
        /// Host vi3 object string representation
        /// </summary>
        protected const string HostObjectType = "HostSystem";

        /// <summary>
        /// Web service
        /// </summary>
        protected readonly VimService Service;

        /// <summary>
        /// The content returned by the ServiceInstance which exports serviceContent property.
        /// </summary>
        protected readonly ServiceContent ServiceContent;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serverObject">ManagedObjectReference instance that 
        /// represents single host in vSphere.</param>
        /// <param name="service">VimService object</param>
        /// <param name="serviceContent">Service context object</param>
        protected HostObjectInteraction(ManagedObjectReference serverObject, VimService service,
            ServiceContent serviceContent)
        {
            // The reference is kept as given; no check confirms it points to a HostSystem.
            ServerObject = serverObject;
            Service = service;
            ServiceContent = serviceContent;
        }

        /// <summary>
        /// Gets linked server managed object reference
        /// </summary>
        public ManagedObjectReference ServerObject { get; private set; }

        /// <summary>
        /// Creates property loader
        /// </summary>
        /// <param name="objectSpec">Object specification.</param>
        /// <param name="propSpecs">Property specifications.</param>
        /// <returns>Newly created property loader instance.</returns>
        protected PropertyLoader CreatePropertyLoader(ObjectSpec objectSpec, params PropertySpec[] propSpecs)
        {
            // All property specs share the one object spec, so they apply to the same starting
            // object and its traversals.
            var filterSpec = new PropertyFilterSpec
            {
                objectSet = new[] { objectSpec },
                propSet = propSpecs
            };

            // The loader is returned without loading; the caller must call LoadAll before reading
            // objects.
            return new PropertyLoader(Service, ServiceContent, filterSpec);
        }
    }
}
