using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using EVVIVO.ObleTro.Common.VSphere;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    /// <summary>
    /// A wizard step to select clusters to be protected.
    /// </summary>
    public sealed class ClusterListControl : ManagedObjectListControl
    {
        #region Properties

        /// <summary>
        /// Step instructions.
        /// </summary>
        public override String Instructions
        {
            get { return Properties.Resources.SelectClustersSubheader; }
        }

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="communication">Steps communication object.</param>
        /// <param name="previousStep">Reference to the previous step.</param>
        public ClusterListControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(ClusterManagedObjectTypeName, communication, previousStep)
        {
            SetNameColumnHeader(Properties.Resources.ClusterColumnName);
            // The next step is built eagerly, with this step as its PreviousStep.
            NextStep = new DvPortGroupListControl(communication, this);
        }

        /// <summary>
        /// Specifies initial value of name column for a managed object represented by <paramref name="managedObjectInfo"/>.
        /// </summary>
        /// <param name="managedObjectInfo">A managed object info to check.</param>
        /// <returns>True if the managed object should be initially checked; false otherwise.</returns>
        override protected bool GetCheckState(ManagedObjectInfo managedObjectInfo)
        {
            // Only the first call queries the controller; later calls reuse the cached array.
            IEnumerable<String> protectedClusters = GetProtectedClusters();
            if (protectedClusters == null)
            {
                return false;
            }

            // The object's MOID string is matched by exact string equality. For example, a cluster
            // whose Reference.Value is in the protected list starts checked and shows the
            // protected status.
            return protectedClusters.Contains(managedObjectInfo.Reference.Value);
        }

        /// <summary>
        /// Converts check state for a managed object the state string.
        /// </summary>
        /// <param name="checkState">Check state.</param>
        /// <returns>String wiht state name.</returns>
        override protected String GetCheckStateString(Boolean checkState)
        {
            return checkState
                ? Properties.Resources.ProtectedState
                : Properties.Resources.UnprotectedState;
        }

        /// <summary>
        /// Gets an error message to show when there are not managed objects to display.
        /// </summary>
        /// <returns>String with an error message.</returns>
        override protected String GetObjectsNotFoundMessage()
        {
            return Properties.Messages.NoClustersFound;
        }

        /// <summary>
        /// A method that is called after the user has made the inputs.
        /// </summary>
        /// <param name="objectsSelectedInitially">Managed objects that were initially selected.</param>
        /// <param name="objectsSelectedFinally">Finally selected managed objects.</param>
        override protected void OnInputCollected(
            HashSet<ManagedObjectInfo> objectsSelectedInitially,
            HashSet<ManagedObjectInfo> objectsSelectedFinally)
        {
            #pragma warning disable 612, 618
            // Warnings 612 and 618 (obsolete member use) are suppressed for these members. An
            // existing NetExtConfig is reused, so its other settings survive.
            NetExtConfig netExtConfig = CommunicationObject.NetExtConfig ?? new NetExtConfig();
            // The sets themselves are stored, not copies.
            netExtConfig.ClustersBefore = objectsSelectedInitially;
            netExtConfig.ClustersAfter = objectsSelectedFinally;
            CommunicationObject.NetExtConfig = netExtConfig;
            #pragma warning restore 612, 618

            // Logs the names before and after the choice at debug level.
            var sb = new StringBuilder();
            sb.AppendLine("Clusters before:");
            foreach (var mo in netExtConfig.ClustersBefore)
            {
                sb.AppendLine(mo.Name);
            }

            sb.AppendLine("Clusters after:");
            foreach (var mo in netExtConfig.ClustersAfter)
            {
                sb.AppendLine(mo.Name);
            }

            Program.Log.WriteMessage(sb.ToString(), Logging.TraceLevel.Debug);
        }

        /// <summary>
        /// Retrieves a reference to the list of protected clusters from the NORVEVEL controller.
        /// </summary>
        /// <returns>A list of clusters that are protected.</returns>
        private IEnumerable<String> GetProtectedClusters()
        {
            // The controller is asked only once per control instance.
            if (_protectedClusters != null)
            {
                return _protectedClusters;
            }

            var serviceInsertionManager = CommunicationObject.ServiceInsertionManager;
            var state = serviceInsertionManager.GetNorvevelConfigurationState();
            switch (state)
            {
                case ConfigurationState.Registered:
                    _protectedClusters = serviceInsertionManager.GetProtectedClusterMoids();
                    break;

                case ConfigurationState.NotRegistered:
                    // An unregistered controller protects nothing, so every cluster starts
                    // unchecked.
                    _protectedClusters = new String[0];
                    break;

                default:
                    // Any other state aborts the row fill, because this runs inside
                    // OnLoadingCompleted.
                    throw new InvalidOperationException("Unexpected ConfigurationState value.");
            }

            var str = "Protected clusters:" + Environment.NewLine +
                String.Join(Environment.NewLine, _protectedClusters);
            Program.Log.WriteMessage(str, Logging.TraceLevel.Debug);

            return _protectedClusters;
        }

        /// <summary>
        /// Type name of clusters.
        /// </summary>
        private const String ClusterManagedObjectTypeName = "ClusterComputeResource";

        /// <summary>
        /// A list of clusters that are protected.
        /// </summary>
        private String[] _protectedClusters;
    }
}
