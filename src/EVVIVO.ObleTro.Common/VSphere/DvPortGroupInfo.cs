using System;
using System.Linq;
using VimApi;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.VSphere
{
    /// <summary>
    /// Provides distributed port group information.
    /// </summary>
    public sealed class DvPortGroupInfo
    {
        private readonly VimService _vimService;
        private readonly ServiceContent _serviceContent;

        /// <summary>
        /// Creates DvPortGroupInfo instance.
        /// </summary>
        /// <param name="vimService">VimService instance.</param>
        /// <param name="serviceContent">ServiceContent instance.</param>
        public DvPortGroupInfo(VimService vimService, ServiceContent serviceContent)
        {
            Invariant.IsNotNull(vimService, "vimService");
            Invariant.IsNotNull(serviceContent, "serviceContent");

            _vimService = vimService;
            _serviceContent = serviceContent;
        }

        /// <summary>
        /// Determines whether dvPortGroup is the uplinkPortGroup.
        /// </summary>
        /// <param name="dvPortGroupReference">dvPortGroup managed object reference.</param>
        /// <returns>True - if dvPortGroup is the uplinkPortGroup, false - if not.</returns>
        public bool IsUplinkPortGroup(ManagedObjectReference dvPortGroupReference)
        {
            // Only a distributed port group reference is accepted, since the lookup below reads
            // its switch configuration.
            Invariant.IsNotNull(dvPortGroupReference, "dvPortGroupReference");
            Invariant.IsNotNull(dvPortGroupReference.type, "dvPortGroupReference.type");
            Invariant.IsTrue(dvPortGroupReference.type == "DistributedVirtualPortgroup", "dvPortGroup expected.");

            var propertyLoader = new SimplePropertyLoader(_vimService, _serviceContent);
            // Two round trips: first the owning switch, then that switch's uplink port groups.
            var switchRef = propertyLoader.LoadProperty<ManagedObjectReference>(
                dvPortGroupReference, "config.distributedVirtualSwitch");
            var uplinkPortGroup = propertyLoader.LoadProperty<ManagedObjectReference[]>(
                switchRef, "config.uplinkPortgroup");

            // References are compared with MorEqualityComparer rather than by object identity,
            // because each load returns new reference instances.
            return uplinkPortGroup.Contains(dvPortGroupReference, new MorEqualityComparer());
        }
    }
}
