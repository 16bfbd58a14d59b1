/*
 * Lists distributed virtual port groups in a wizard step. Uplink port groups are hidden, and the
 * port groups the service insertion manager reports as bound start checked. The bound ids are
 * fetched on first use and cached in a field, so every row's check state reads the same array.
 * When the user finishes, the sets selected before and after are stored in the shared NetExtConfig
 * and logged. The constructor makes a PerformDeployControl the next step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVVIVO.ObleTro.Common.VSphere;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.Gui.VShieldApi;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public sealed class DvPortGroupListControl : ManagedObjectListControl
    {
        /// <summary>
        /// Type name handed to the base list control to choose which managed objects it lists.
        /// </summary>
        private const string DvPortGroupManagedObjectTypeName = "DistributedVirtualPortgroup";

        /// <summary>
        /// Cache of bound port group moids. It is null until GetBoundDvPortGroups first runs, and
        /// an empty array when the configuration is not registered.
        /// </summary>
        private string[] _boundDvPortGroups;

        public DvPortGroupListControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(DvPortGroupManagedObjectTypeName, communication, previousStep)
        {
            SetNameColumnHeader(Resources.DistributedPortGroupColumnName);

            NextStep = new PerformDeployControl(communication, this);
        }

        public override string Instructions
        {
            get { return Resources.SelectDvPortGroupsSubheader; }
        }

        protected override bool IsDisplayable(ManagedObjectInfo managedObjectInfo)
        {
            var vCenter = CommunicationObject.VCenter;

            var dvPortGroup = new DvPortGroupInfo(vCenter.Service, vCenter.ServiceContent);
            // A DvPortGroupInfo is built from the vCenter service for each row checked here, and
            // uplink port groups are left out of the list.
            return !dvPortGroup.IsUplinkPortGroup(managedObjectInfo.Reference);
        }

        protected override bool GetCheckState(ManagedObjectInfo managedObjectInfo)
        {
            var dvPortGroups = GetBoundDvPortGroups();

            // Matching is exact string equality on the managed object reference value, using LINQ
            // Contains over the cached array.
            return dvPortGroups.Contains(managedObjectInfo.Reference.Value);
        }

        protected override string GetCheckStateString(bool checkState)
        {
            return checkState ? Resources.EnabledProtectionState : Resources.DisabledProtectionState;
        }

        protected override string GetObjectsNotFoundMessage()
        {
            return Messages.NoDistributedPortGroupsFound;
        }

        protected override void OnInputCollected(HashSet<ManagedObjectInfo> objectsSelectedInitially, HashSet<ManagedObjectInfo> objectsSelectedFinally)
        {
            // An existing config is reused, so fields set by earlier steps are kept. A new one is
            // created only if none exists yet.
            NetExtConfig netExtConfig = CommunicationObject.NetExtConfig ?? new NetExtConfig();

            netExtConfig.DvPortGroupsBefore = objectsSelectedInitially;
            netExtConfig.DvPortGroupsAfter = objectsSelectedFinally;

            CommunicationObject.NetExtConfig = netExtConfig;

            var builder = new StringBuilder();

            builder.AppendLine("DvPortGroups before:");
            foreach (var dvPortGroup in netExtConfig.DvPortGroupsBefore)
            {
                builder.AppendLine(dvPortGroup.Name);
            }
            builder.AppendLine("DvPortGroups after:");
            foreach (var dvPortGroup in netExtConfig.DvPortGroupsAfter)
            {
                builder.AppendLine(dvPortGroup.Name);
            }

            Program.Log.WriteMessage(builder.ToString(), TraceLevel.Debug);
        }

        private IEnumerable<string> GetBoundDvPortGroups()
        {
            // Nothing in this class resets the cache, so the configuration state is queried at
            // most once per control instance.
            if (_boundDvPortGroups != null)
            {
                return _boundDvPortGroups;
            }

            var serviceInsertionManager = CommunicationObject.ServiceInsertionManager;

            var configState = serviceInsertionManager.GetNorvevelConfigurationState();

            // Any state other than Registered or NotRegistered throws InvalidOperationException,
            // which propagates out of GetCheckState.
            switch (configState)
            {
                case ConfigurationState.Registered:
                    _boundDvPortGroups = serviceInsertionManager.GetBoundDvPortGroupMoids();
                    break;

                case ConfigurationState.NotRegistered:
                    // Not registered means nothing is bound, so every row starts unchecked.
                    _boundDvPortGroups = new string[0];
                    break;

                default:
                    throw new InvalidOperationException("Unexpected ConfigurationState value.");
            }

            var builder = new StringBuilder();
            builder.AppendLine("Bound DvPortGroups:");
            foreach (var dvPortGroup in _boundDvPortGroups)
            {
                builder.AppendLine(dvPortGroup);
            }

            Program.Log.WriteMessage(builder.ToString(), TraceLevel.Debug);

            return _boundDvPortGroups;
        }
    }
}
