/*
 * Shows what a deployment will change and then applies it through the service insertion manager.
 * On load, it compares the before and after cluster sets, port-group sets and OVF location held in
 * the shared NetExtConfig and fills the summary labels. The background work then reads the current
 * configuration state. It either registers the service with the after values or sends only the
 * parts that changed. The same change-detection helpers drive both the summary and the choice of
 * update calls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.VShieldApi.NetExt;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.SvmConfiguration;
using EVVIVO.ObleTro.Common.VSphere;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
	public sealed class PerformDeployControl : PerformActionControl
	{
		public PerformDeployControl(StepsCommunicationObject communication,
		                            WizardStepControl previousStep)
			: base(communication, previousStep)
		{
			UseDefaultExecuteAsyncImplementation = true;
			InitializeComponent();
		}

		public override string Instructions
		{
			get { return Properties.Resources.PerformDeploySubheader; }
		}

		protected override void OnStepLoaded()
		{
			NetExtConfig netExtConfig = CommunicationObject.NetExtConfig;
			if (!NeedToUpdateVersionedDeploymentSpecs(netExtConfig) &&
			    !IsClusterSetChanged(netExtConfig) &&
			    !IsDvPortGroupSetChanged(netExtConfig))
			{
				// Nothing was changed.
				RaiseNavigationEvent(true, false, true);
			}
			// Set differences are taken in both directions. With ClustersBefore {A, B} and
			// ClustersAfter {B, C}, C is to protect and A to unprotect, so both counts show 1.
			// Except compares by ManagedObjectInfo equality and drops duplicates.
			IEnumerable<ManagedObjectInfo> clustersToProtect = netExtConfig.ClustersAfter.Except(netExtConfig.ClustersBefore);
			IEnumerable<ManagedObjectInfo> clustersToUnprotect = netExtConfig.ClustersBefore.Except(netExtConfig.ClustersAfter);
			IEnumerable<ManagedObjectInfo> dvPortGroupsToApply = netExtConfig.DvPortGroupsAfter.Except(netExtConfig.DvPortGroupsBefore);
			IEnumerable<ManagedObjectInfo> dvPortGroupsToCancel = netExtConfig.DvPortGroupsBefore.Except(netExtConfig.DvPortGroupsAfter);

			_numberOfClustersToProtect.Text = clustersToProtect.Count().ToString();
			_numberOfClustersToUnprotect.Text = clustersToUnprotect.Count().ToString();

			_numberOfPortGroupsToApply.Text = dvPortGroupsToApply.Count().ToString();
			_numberOfPortGroupsToCancel.Text = dvPortGroupsToCancel.Count().ToString();

			// Names are joined with commas; an empty difference gives an empty label.
			_clustersToProtect.Text = String.Join(", ", clustersToProtect.Select(cluster => cluster.Name).ToArray());
			_clustersToUnprotect.Text = String.Join(", ", clustersToUnprotect.Select(cluster => cluster.Name).ToArray());

			_portGroupsToApply.Text = String.Join(", ", dvPortGroupsToApply.Select(dvpg => dvpg.Name).ToArray());
			_portGroupsToCancel.Text = String.Join(", ", dvPortGroupsToCancel.Select(dvpg => dvpg.Name).ToArray());

			_ovfLocation.Text = netExtConfig.OvfUrlAfter;

			_summaryInfoTable.Visible = true;
		}

		protected override string GetSummaryPromptText()
		{
			return Properties.Messages.PerformDeploySummary;
		}

		protected override void OnDoWorkCore(object sender, DoWorkEventArgs e)
		{
			NetExtConfig netExtConfig = CommunicationObject.NetExtConfig;
			NorvevelServiceInsertionManager serviceInsertionManager = CommunicationObject.ServiceInsertionManager;

			// Only Registered and NotRegistered are handled. Any other state throws
			// InvalidOperationException, which ExceptionLocalizer shows as the installer
			// internal-error message.
			ConfigurationState configurationState = serviceInsertionManager.GetNorvevelConfigurationState();
			switch (configurationState)
			{
				case ConfigurationState.Registered:
					UpdateService(serviceInsertionManager, netExtConfig);
					break;
				case ConfigurationState.NotRegistered:
					NagentConfig scConfig = CommunicationObject.NagentConfig;
					string clusterUuid = CommunicationObject.VCenter.ServiceContent.about.instanceUuid;
					string vCenterIp = CommunicationObject.VCenterIP;
					RegisterService(serviceInsertionManager, netExtConfig, scConfig, clusterUuid, vCenterIp);
					break;
				default:
					throw new InvalidOperationException("Unexpected ConfigurationState value.");
			}
		}

		private static void RegisterService(NorvevelServiceInsertionManager serviceInsertionManager,
		                                    NetExtConfig netExtConfig, NagentConfig scConfig,
		                                    string clusterUuid, string vCenterIp)
		{
			// The cluster name comes from a resource format string filled with the vCenter IP. The
			// SSL port is sent as text because every attribute value is a string.
			string clusterName = String.Format(Properties.Resources.ClusterNameFormat, vCenterIp);

			Dictionary<string, string> additionalSettings = new Dictionary<string, string>
			                                                {
			                                                	{ NetExtAttributeKeys.SecurityCenterIp, scConfig.SecurityCenterIp },
																{ NetExtAttributeKeys.SecurityCenterPort, scConfig.SslPort.ToString() },
			                                                	{ NetExtAttributeKeys.Language, Program.Language },
			                                                	{ NetExtAttributeKeys.ClusterId, clusterUuid },
			                                                	{ NetExtAttributeKeys.ClusterName, clusterName },
			                                                	{ NetExtAttributeKeys.Timezone, Program.TzId }
			                                                };

			// Registration uses the after values only: the after OVF URL plus the managed-object
			// reference values of every chosen cluster and port group.
			serviceInsertionManager.Register(netExtConfig.OvfUrlAfter,
			                                 netExtConfig.ClustersAfter.Select(cluster => cluster.Reference.Value).ToArray(),
			                                 netExtConfig.DvPortGroupsAfter.Select(dvpg => dvpg.Reference.Value).ToArray(),
			                                 additionalSettings);
		}

		private static void UpdateService(NorvevelServiceInsertionManager serviceInsertionManager, NetExtConfig netExtConfig)
		{
			// Spec and cluster-set changes are staged first and committed by a single Update call.
			// A Disable/Enable cycle follows only when the deployment specs changed. Port-group
			// changes are applied last, outside that commit, so they run even when neither flag is
			// set.
			bool performUpdate = false, performDisableEnable = false;

			if (NeedToUpdateVersionedDeploymentSpecs(netExtConfig))
			{
				serviceInsertionManager.UpdateVersionedDeploymentSpecs(netExtConfig.OvfUrlAfter);
				performUpdate = true;
				performDisableEnable = true;
			}
			if (IsClusterSetChanged(netExtConfig))
			{
				serviceInsertionManager.UpdateClusterSet(netExtConfig.ClustersAfter.Select(cluster => cluster.Reference.Value).ToArray());
				performUpdate = true;
			}
			if (performUpdate)
			{
				try
				{
					serviceInsertionManager.Update();
				}
				catch (NetExtException exception)
				{
					// Only the unsupported-version error is handled, by retrying with fewer host
					// versions; any other NetExtException propagates. After a successful repair
					// the Disable/Enable cycle still runs.
					if (exception.ErrorCode == (int)NetExtErrorCode.SpecifiedVersionInVersionedDeploymentSpecIsNotSupported)
					{
						Program.Log.WriteMessage("Trying to repair VersionedDeploymentSpecs", Logging.TraceLevel.Warning);
						RepairVersionedDeploymentSpecs(netExtConfig.OvfUrlAfter, serviceInsertionManager);
					}
					else
					{
						throw;
					}
				}
				if (performDisableEnable)
				{
					serviceInsertionManager.Disable();
					serviceInsertionManager.Enable();
				}
			}
			if (IsDvPortGroupSetChanged(netExtConfig))
			{
				serviceInsertionManager.UpdateDvPortGroupSet(netExtConfig.DvPortGroupsAfter.Select(dvpg => dvpg.Reference.Value).ToArray());
			}
		}

		/// <summary>
		/// Sorts the supported host versions as strings and drops the last one before each retry.
		/// With versions {a, b, c} it tries {a, b}; on the unsupported-version error it tries {a};
		/// if that also fails, the error is rethrown because only one version remains. The first
		/// successful Update ends the loop. With one or no supported version the loop never runs.
		/// </summary>
		private static void RepairVersionedDeploymentSpecs(string ovfUrl, NorvevelServiceInsertionManager serviceInsertionManager)
		{
			List<string> supportedHostVersions = new List<string>(NorvevelServiceInsertionManager.SupportedHostVersions);
			supportedHostVersions.Sort();
			while (supportedHostVersions.Count > 1)
			{
				supportedHostVersions.RemoveAt(supportedHostVersions.Count - 1);
				serviceInsertionManager.UpdateVersionedDeploymentSpecs(ovfUrl, supportedHostVersions.ToArray());
				try
				{
					serviceInsertionManager.Update();
					break;
				}
				catch (NetExtException exception)
				{
					if (supportedHostVersions.Count > 1 && exception.ErrorCode == (int)NetExtErrorCode.SpecifiedVersionInVersionedDeploymentSpecIsNotSupported)
					{
						continue;
					}
					else
					{
						throw;
					}
				}
			}
		}

		private static bool IsOvfUrlChanged(NetExtConfig config)
		{
			Invariant.IsValidString(config.OvfUrlAfter, "config.OvfUrlAfter");
			// A missing previous URL counts as a change, so the specs are updated whenever there
			// is no earlier URL. String.Equals here is ordinal and case-sensitive.
			if (config.OvfUrlBefore == null)
			{
				return true;
			}
			return !config.OvfUrlBefore.Equals(config.OvfUrlAfter);
		}

		private static bool IsClusterSetChanged(NetExtConfig config)
		{
			// SetEquals ignores order and duplicates, so listing the same clusters in another
			// order is not a change.
			return !config.ClustersBefore.SetEquals(config.ClustersAfter);
		}

		private static bool IsDvPortGroupSetChanged(NetExtConfig config)
		{
			return !config.DvPortGroupsBefore.SetEquals(config.DvPortGroupsAfter);
		}

		private static bool NeedToUpdateVersionedDeploymentSpecs(NetExtConfig config)
		{
			// The updateVersionedDeploymentSpecs flag forces a spec update even when the OVF URL
			// is unchanged.
			return IsOvfUrlChanged(config) || config.updateVersionedDeploymentSpecs;
		}

		#region Windows Forms Designer generated code

		/// <summary>
		/// In the summary grid, column 0 holds captions, column 1 the counts and column 2 the
		/// comma-joined names. There is one row each for the OVF location, clusters to protect,
		/// clusters to unprotect, port groups to apply and port groups to cancel. The OVF location
		/// spans columns 1 and 2.
		/// </summary>
		private TableLayoutPanel _summaryInfoTable;
		private Label _ovfLocationLabel;
		private Label _clustersToProtectLabel;
		private Label _clustersToUnprotectLabel;
		private Label _ovfLocation;
		private Label _numberOfClustersToProtect;
		private Label _numberOfClustersToUnprotect;
		private Label _portGroupsToApplyLabel;
		private Label _portGroupsToCancelLabel;
		private Label _numberOfPortGroupsToApply;
		private Label _numberOfPortGroupsToCancel;
		private Label _clustersToUnprotect;
		private Label _clustersToProtect;
		private Label _portGroupsToApply;
		private Label _portGroupsToCancel;

		/// <summary>
		/// Text and layout come from the control's resources. The name labels use AutoEllipsis, so
		/// long lists are cut off with an ellipsis.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PerformDeployControl));
			this._summaryInfoTable = new System.Windows.Forms.TableLayoutPanel();
			this._ovfLocationLabel = new System.Windows.Forms.Label();
			this._clustersToProtectLabel = new System.Windows.Forms.Label();
			this._clustersToUnprotectLabel = new System.Windows.Forms.Label();
			this._ovfLocation = new System.Windows.Forms.Label();
			this._numberOfClustersToProtect = new System.Windows.Forms.Label();
			this._numberOfClustersToUnprotect = new System.Windows.Forms.Label();
			this._portGroupsToApplyLabel = new System.Windows.Forms.Label();
			this._portGroupsToCancelLabel = new System.Windows.Forms.Label();
			this._numberOfPortGroupsToApply = new System.Windows.Forms.Label();
			this._numberOfPortGroupsToCancel = new System.Windows.Forms.Label();
			this._clustersToUnprotect = new System.Windows.Forms.Label();
			this._clustersToProtect = new System.Windows.Forms.Label();
			this._portGroupsToApply = new System.Windows.Forms.Label();
			this._portGroupsToCancel = new System.Windows.Forms.Label();
			this._summaryInfoTable.SuspendLayout();
			this.SuspendLayout();
			// 
			// _summaryInfoTable
			// 
			resources.ApplyResources(this._summaryInfoTable, "_summaryInfoTable");
			this._summaryInfoTable.BackColor = System.Drawing.SystemColors.Control;
			this._summaryInfoTable.Controls.Add(this._ovfLocationLabel, 0, 0);
			this._summaryInfoTable.Controls.Add(this._clustersToProtectLabel, 0, 1);
			this._summaryInfoTable.Controls.Add(this._clustersToUnprotectLabel, 0, 2);
			this._summaryInfoTable.Controls.Add(this._ovfLocation, 1, 0);
			this._summaryInfoTable.Controls.Add(this._numberOfClustersToProtect, 1, 1);
			this._summaryInfoTable.Controls.Add(this._numberOfClustersToUnprotect, 1, 2);
			this._summaryInfoTable.Controls.Add(this._portGroupsToApplyLabel, 0, 3);
			this._summaryInfoTable.Controls.Add(this._portGroupsToCancelLabel, 0, 4);
			this._summaryInfoTable.Controls.Add(this._numberOfPortGroupsToApply, 1, 3);
			this._summaryInfoTable.Controls.Add(this._numberOfPortGroupsToCancel, 1, 4);
			this._summaryInfoTable.Controls.Add(this._clustersToUnprotect, 2, 2);
			this._summaryInfoTable.Controls.Add(this._clustersToProtect, 2, 1);
			this._summaryInfoTable.Controls.Add(this._portGroupsToApply, 2, 3);
			this._summaryInfoTable.Controls.Add(this._portGroupsToCancel, 2, 4);
			this._summaryInfoTable.Name = "_summaryInfoTable";
			// 
			// _ovfLocationLabel
			// 
			resources.ApplyResources(this._ovfLocationLabel, "_ovfLocationLabel");
			this._ovfLocationLabel.Name = "_ovfLocationLabel";
			// 
			// _clustersToProtectLabel
			// 
			resources.ApplyResources(this._clustersToProtectLabel, "_clustersToProtectLabel");
			this._clustersToProtectLabel.Name = "_clustersToProtectLabel";
			// 
			// _clustersToUnprotectLabel
			// 
			resources.ApplyResources(this._clustersToUnprotectLabel, "_clustersToUnprotectLabel");
			this._clustersToUnprotectLabel.Name = "_clustersToUnprotectLabel";
			// 
			// _ovfLocation
			// 
			this._ovfLocation.AutoEllipsis = true;
			this._summaryInfoTable.SetColumnSpan(this._ovfLocation, 2);
			resources.ApplyResources(this._ovfLocation, "_ovfLocation");
			this._ovfLocation.Name = "_ovfLocation";
			// 
			// _numberOfClustersToProtect
			// 
			resources.ApplyResources(this._numberOfClustersToProtect, "_numberOfClustersToProtect");
			this._numberOfClustersToProtect.Name = "_numberOfClustersToProtect";
			// 
			// _numberOfClustersToUnprotect
			// 
			resources.ApplyResources(this._numberOfClustersToUnprotect, "_numberOfClustersToUnprotect");
			this._numberOfClustersToUnprotect.Name = "_numberOfClustersToUnprotect";
			// 
			// _portGroupsToApplyLabel
			// 
			resources.ApplyResources(this._portGroupsToApplyLabel, "_portGroupsToApplyLabel");
			this._portGroupsToApplyLabel.Name = "_portGroupsToApplyLabel";
			// 
			// _portGroupsToCancelLabel
			// 
			resources.ApplyResources(this._portGroupsToCancelLabel, "_portGroupsToCancelLabel");
			this._portGroupsToCancelLabel.Name = "_portGroupsToCancelLabel";
			// 
			// _numberOfPortGroupsToApply
			// 
			resources.ApplyResources(this._numberOfPortGroupsToApply, "_numberOfPortGroupsToApply");
			this._numberOfPortGroupsToApply.Name = "_numberOfPortGroupsToApply";
			// 
			// _numberOfPortGroupsToCancel
			// 
			resources.ApplyResources(this._numberOfPortGroupsToCancel, "_numberOfPortGroupsToCancel");
			this._numberOfPortGroupsToCancel.Name = "_numberOfPortGroupsToCancel";
			// 
			// _clustersToUnprotect
			// 
			this._clustersToUnprotect.AutoEllipsis = true;
			resources.ApplyResources(this._clustersToUnprotect, "_clustersToUnprotect");
			this._clustersToUnprotect.Name = "_clustersToUnprotect";
			// 
			// _clustersToProtect
			// 
			this._clustersToProtect.AutoEllipsis = true;
			resources.ApplyResources(this._clustersToProtect, "_clustersToProtect");
			this._clustersToProtect.Name = "_clustersToProtect";
			// 
			// _portGroupsToApply
			// 
			this._portGroupsToApply.AutoEllipsis = true;
			resources.ApplyResources(this._portGroupsToApply, "_portGroupsToApply");
			this._portGroupsToApply.Name = "_portGroupsToApply";
			// 
			// _portGroupsToCancel
			// 
			this._portGroupsToCancel.AutoEllipsis = true;
			resources.ApplyResources(this._portGroupsToCancel, "_portGroupsToCancel");
			this._portGroupsToCancel.Name = "_portGroupsToCancel";
			// 
			// PerformDeployControl
			// 
			this.Controls.Add(this._summaryInfoTable);
			this.Name = "PerformDeployControl";
			this.Controls.SetChildIndex(this._summaryInfoTable, 0);
			this._summaryInfoTable.ResumeLayout(false);
			this._summaryInfoTable.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion
	}
}
