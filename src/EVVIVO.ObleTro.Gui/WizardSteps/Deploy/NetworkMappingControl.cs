using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Deployment;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    /// <summary>
    /// Deploy step that maps each host in DeployParameters to a vShield network and a user network,
    /// and stores them as OVF network mappings.
    /// </summary>
    public class NetworkMappingControl : WizardStepControl
    {
        /// <summary>
        /// Cells are looked up by column name, so these values must match the designer Name of each
        /// column.
        /// </summary>
        private const string UserNetworkColumn = "_userNetwork" ;
        /// <summary>
        /// OvfNetworkMapping pairs a network name from the OVF descriptor with a host network.
        /// These names therefore have to match the descriptor's names.
        /// </summary>
        private const string UserNetwork = "User Network";

        private const string VShieldNetwork = "VMware vShield Network";
        private const string HostColumn = "_host";
        private const string VShieldColumn = "_vshieldNetwork";

        /// <summary>
        /// The host port group that is preselected as the vShield network when a host has no
        /// earlier choice.
        /// </summary>
        private const string VShieldNetworkName = "vmservice-vshield-pg";

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkMappingControl"/> class.
        /// </summary>
        /// <param name="communication">The communication.</param>
        /// <param name="previousStep">The previous step.</param>
        public NetworkMappingControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            this.InitializeComponent();
            Gui.Controls.ComboBoxCellDisplay.Attach(this._mappingGrid);
            // The next step is created once, so moving back and forward reuses the same
            // IpDistributionControl.
            this.NextStep = new IpDistributionControl(communication, this);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NetworkMappingControl"/> class.
        /// </summary>
        /// <param name="communication">The communication.</param>
        public NetworkMappingControl(StepsCommunicationObject communication)
            : base(communication, null)
        {
        }

        /// <summary>
        /// Gets the instructions.
        /// </summary>
        /// <value>The instructions.</value>
        public override string Instructions
        {
            get { return Resources.SelectNetworkMapping; }
        }

        /// <summary>
        /// Handles the input.
        /// </summary>
        /// <returns>True if user could move to next control</returns>
        public override bool HandleInput()
        {
            string networkMappings = "Network mapping:" + Environment.NewLine;
            foreach (DataGridViewRow row in this._mappingGrid.Rows)
            {

                // The host cell holds the DeployParameters key written by InitializeMapping.
                UserInputParams inputParams = CommunicationObject.DeployParameters[(string)row.Cells[HostColumn].Value];

                if (inputParams.NetworkMaping == null)
                {
                    inputParams.NetworkMaping = new System.Collections.Generic.List<VimApi.OvfNetworkMapping>();
                }
                // A second pass, after Back, replaces the mappings of the first.
                inputParams.NetworkMaping.Clear();

                // The cell value is the ManagedObjectReference itself, because the combo
                // ValueMember is ServerObject.
                inputParams.NetworkMaping.Add(
                        new VimApi.OvfNetworkMapping { name = UserNetwork, network = (VimApi.ManagedObjectReference)row.Cells[UserNetworkColumn].Value });
                inputParams.NetworkMaping.Add(new VimApi.OvfNetworkMapping { name = VShieldNetwork, network = (VimApi.ManagedObjectReference)row.Cells[VShieldColumn].Value });


                // FormattedValue gives the displayed network name rather than the reference.
                networkMappings += string.Format("User network: {0}{1}", row.Cells[UserNetworkColumn].FormattedValue, Environment.NewLine );
                networkMappings += string.Format("VShield network: {0}{1}", row.Cells[VShieldColumn].FormattedValue, Environment.NewLine);
            }

            Program.Log.WriteMessage(networkMappings, TraceLevel.Debug);

            return true;
        }

        /// <summary>
        /// Occurs when the <see cref="NetworkMappingControl"/> is loaded.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void NetworkMappingControlLoad(object sender, EventArgs e)
        {
            this._mappingGrid.AutoGenerateColumns = false;
        }

        /// <summary>
        /// Updates the controls depending on the parent. Specifically updates the datasource.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void ControlParentChanged(object sender, EventArgs e)
        {
            // The grid is rebuilt each time the step is shown, not when it is removed.
            if (this.Parent == null)
            {
                return;
            }

            var networks = CommunicationObject.OvfParsed.network;

            // The descriptor must describe at least two networks: the user network and the vShield
            // network.
            if (networks.Length < 2)
            {
                throw new VCenterException("Invalid format of ovf file. Should contain descriptions of User and vShield Networks");
            }

            //User networks and VShield networks should be saved
            //When user clicks back/deploy button then networks lists (comboboxes) will be initialized
            //from the scratch, and previous selection will be reset. To give the user possibility
            //to quickly change server on the fly, previous selection should be restored if that possible
            //(ip-address is in rows). Sample - select certain host, go to 'back' step, back again,
            // and select another host. If the host is in grid, previous network mapping options
            // will be selected

            System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference> prevousUserNetworks;
            System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference> prevousVShieldNetworks;
            // Selections are captured before Rows.Clear, which discards them.
            this.SavePrevousNetworks(out prevousUserNetworks, out prevousVShieldNetworks);

            this._mappingGrid.Rows.Clear();

            foreach (var key in CommunicationObject.DeployParameters.Keys)
            {
                // A host that fails to load shows its error, and the remaining hosts are still
                // processed.
                try
                {
                    this.InitializeMapping(key, prevousVShieldNetworks, prevousUserNetworks);
                }
                catch(Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Reached when DeployParameters is empty or no host produced a row.
            if (this._mappingGrid.Rows.Count == 0)
            {
                this.RaiseNavigationEvent(true, false, true);
            }
        }

        /// <summary>
        /// Saves the current networks in host-user and host-vshield dictionaries to be able to select previous values
        /// </summary>
        /// <param name="prevousUserNetworks">The prevous user networks.</param>
        /// <param name="prevousVShieldNetworks">The prevous V shield networks.</param>
        private void SavePrevousNetworks(out System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference> prevousUserNetworks, out  System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference> prevousVShieldNetworks)
        {
            // Both maps are keyed by host IP. A later row with the same IP overwrites an earlier
            // one.
            prevousVShieldNetworks = new System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference>();
            prevousUserNetworks = new System.Collections.Generic.Dictionary<string, VimApi.ManagedObjectReference>();

            foreach (DataGridViewRow row in this._mappingGrid.Rows)
            {
                var ip = (string)row.Cells[HostColumn].Value;

                prevousUserNetworks[ip] = (VimApi.ManagedObjectReference)row.Cells[UserNetworkColumn].Value;
                prevousVShieldNetworks[ip] = (VimApi.ManagedObjectReference)row.Cells[VShieldColumn].Value;
            }
        }

        /// <summary>
        /// Adds one row for hostIp and fills both combos with that host's networks. It then
        /// restores the saved choices, or preselects the vShield port group for a host seen for the
        /// first time.
        /// </summary>
        private void InitializeMapping(string hostIp, System.Collections.Generic.IDictionary<string, VimApi.ManagedObjectReference> prevousVShieldNetworks, System.Collections.Generic.IDictionary<string, VimApi.ManagedObjectReference> prevousUserNetworks)
        {
            var traversal = new HostObjectTraversal(
                this.CommunicationObject.DeployParameters[hostIp].Host.ServerObjectReference,
                this.CommunicationObject.VCenter.Service,
                this.CommunicationObject.VCenter.ServiceContent);

            var networks = traversal.GetHostNetworks();

            int rowIndex = this._mappingGrid.Rows.Add();
            var host = (DataGridViewTextBoxCell)this._mappingGrid.Rows[rowIndex].Cells[HostColumn];
            host.Value = hostIp;

            var vshield = (DataGridViewComboBoxCell)this._mappingGrid.Rows[rowIndex].Cells[VShieldColumn];
            var user = (DataGridViewComboBoxCell)this._mappingGrid.Rows[rowIndex].Cells[UserNetworkColumn];

            foreach (var networkCombobox in new[] { vshield, user })
            {
                networkCombobox.DisplayMember = "Name";
                networkCombobox.ValueMember = "ServerObject";

                // Both combos share one list. DisplayMember and ValueMember are set before
                // DataSource, so binding uses them straight away.
                networkCombobox.DataSource = networks;
            }

            if (prevousVShieldNetworks.ContainsKey(hostIp))
            {
                // GetHostNetworks returns new objects, so the match uses the reference's Value
                // string. Assigning the instance from the new list keeps the cell value among the
                // combo's items.
                var prevVShield = networks.FirstOrDefault(n => n.ServerObject.Value == prevousVShieldNetworks[hostIp].Value); 
                if (prevVShield != null)
                {
                    // Setting this raises CellValueChanged. The user cell is still empty, so the
                    // handler fills it with another network, and the saved user choice below then
                    // replaces it.
                    vshield.Value = prevVShield.ServerObject;
                }

                // Without a saved user choice, the user cell keeps whatever the value-changed
                // handler chose.
                if (!prevousUserNetworks.ContainsKey(hostIp))
                    return;

                var prevUser = networks.FirstOrDefault(n => n.ServerObject.Value == prevousUserNetworks[hostIp].Value);
                if (prevUser != null)
                {
                    user.Value = prevUser.ServerObject;
                }
            }
            else
            {
                //We need to set vshield network - any other selection rather than vshield network doen not make sense that it is required network.
                //to use user network as vshield is not accepted by the servers
                var vshieldNetwork = networks.FirstOrDefault(n => n.Name == VShieldNetworkName) ?? networks[0];

                vshield.Value = vshieldNetwork.ServerObject;
            }
        }

        private void MappingGridCellValueChanged(object sender, DataGridViewCellEventArgs e)
        {
            //if we changed VShield or UserNetwork networks to the value from another one, we need also to replace other value to eliminate duplicates 
            if (e.RowIndex < 0 || e.ColumnIndex == 0) return;

            var row = this._mappingGrid.Rows[e.RowIndex];
            var otherCell = e.ColumnIndex == 1 ? row.Cells[2] : row.Cells[1];
            var changedCell = row.Cells[e.ColumnIndex];

            // Values are compared by reference. The handler stops when the other cell already
            // holds a different network, and continues when it is empty or holds the same one.
            if (otherCell.Value != null && otherCell.Value != changedCell.Value) return;

            var networks = (System.Collections.Generic.IEnumerable<NetworkDescription>)((DataGridViewComboBoxCell)otherCell).DataSource;
            // Picks the first network that differs from the new value. With only one network there
            // is none.
            var enabledNet = networks.FirstOrDefault(n => n.ServerObject != changedCell.Value);

            if (enabledNet != null)
            {
                otherCell.Value = enabledNet.ServerObject;
            }
            else
            {
                // With a single network, the other cell is filled only when empty, so both cells
                // can end up holding that network.
                if (otherCell.Value == null)
                {
                    otherCell.Value = networks.First().ServerObject;
                }
            }
        }

        private void CellDirtyStateChanged(object sender, EventArgs e)
        {
            // A combo edit otherwise commits only when the cell loses focus. Committing here
            // raises CellValueChanged as soon as a network is picked.
            if (this._mappingGrid.IsCurrentCellDirty) //To raise cell value changed instantly
            {
                this._mappingGrid.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkMappingControl));
            this._mappingGrid = new System.Windows.Forms.DataGridView();
            this._host = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._vshieldNetwork = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this._userNetwork = new System.Windows.Forms.DataGridViewComboBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this._mappingGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _mappingGrid
            // 
            this._mappingGrid.AllowUserToAddRows = false;
            this._mappingGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._mappingGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this._mappingGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._mappingGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._host,
            this._vshieldNetwork,
            this._userNetwork});
            resources.ApplyResources(this._mappingGrid, "_mappingGrid");
            this._mappingGrid.EditMode = System.Windows.Forms.DataGridViewEditMode.EditOnEnter;
            this._mappingGrid.Name = "_mappingGrid";
            this._mappingGrid.RowHeadersVisible = false;
            this._mappingGrid.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.MappingGridCellValueChanged);
            this._mappingGrid.CurrentCellDirtyStateChanged += new System.EventHandler(this.CellDirtyStateChanged);
            // 
            // _host
            // 
            resources.ApplyResources(this._host, "_host");
            this._host.Name = "_host";
            this._host.ReadOnly = true;
            // 
            // _vshieldNetwork
            // 
            resources.ApplyResources(this._vshieldNetwork, "_vshieldNetwork");
            this._vshieldNetwork.Name = "_vshieldNetwork";
            this._vshieldNetwork.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this._vshieldNetwork.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.Automatic;
            // 
            // _userNetwork
            // 
            resources.ApplyResources(this._userNetwork, "_userNetwork");
            this._userNetwork.Name = "_userNetwork";
            // 
            // NetworkMappingControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._mappingGrid);
            this.Name = "NetworkMappingControl";
            this.Load += new System.EventHandler(this.NetworkMappingControlLoad);
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            ((System.ComponentModel.ISupportInitialize)(this._mappingGrid)).EndInit();
            this.ResumeLayout(false);

        }

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.DataGridView _mappingGrid;
        private System.Windows.Forms.DataGridViewTextBoxColumn _host;
        private System.Windows.Forms.DataGridViewComboBoxColumn _vshieldNetwork;
        private System.Windows.Forms.DataGridViewComboBoxColumn _userNetwork;

        #endregion
    }
}
