namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy {
    using EVVIVO.ObleTro.Gui.Properties;

    partial class NetworkParametersControl {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            var resources = new System.ComponentModel.ComponentResourceManager(typeof(NetworkParametersControl));
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._warningIcon = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this._settingsGrid = new System.Windows.Forms.DataGridView();
            this._hostColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._ipColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._netmaskColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._gatewayColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._dnsColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningIcon)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this._settingsGrid)).BeginInit();
            this.SuspendLayout();
            // 
            // _errorPanel
            // 
            resources.ApplyResources(this._errorPanel, "_errorPanel");
            this._errorPanel.Controls.Add(this._warningIcon, 0, 0);
            this._errorPanel.Controls.Add(this._errorText, 1, 0);
            this._errorPanel.Name = "_errorPanel";
            // 
            // _warningIcon
            // 
            resources.ApplyResources(this._warningIcon, "_warningIcon");
            this._warningIcon.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            this._warningIcon.Name = "_warningIcon";
            this._warningIcon.TabStop = false;
            // 
            // _errorText
            // 
            resources.ApplyResources(this._errorText, "_errorText");
            this._errorText.Name = "_errorText";
            // 
            // _settingsGrid
            // 
            this._settingsGrid.AllowUserToAddRows = false;
            this._settingsGrid.AllowUserToResizeRows = false;
            resources.ApplyResources(this._settingsGrid, "_settingsGrid");
            this._settingsGrid.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this._settingsGrid.BackgroundColor = System.Drawing.SystemColors.Window;
            this._settingsGrid.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this._settingsGrid.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this._hostColumn,
            this._ipColumn,
            this._netmaskColumn,
            this._gatewayColumn,
            this._dnsColumn});
            this._settingsGrid.Name = "_settingsGrid";
            this._settingsGrid.RowHeadersVisible = false;
            this._settingsGrid.CellBeginEdit += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.OnSettingsGridCellBeginEdit);
            this._settingsGrid.CellEndEdit += new System.Windows.Forms.DataGridViewCellEventHandler(this.OnSettingsGridCellEndEdit);
            this._settingsGrid.CellFormatting += new System.Windows.Forms.DataGridViewCellFormattingEventHandler(this.OnSettingsGridCellFormatting);
            // 
            // _hostColumn
            // 
            this._hostColumn.DataPropertyName = "Host";
            resources.ApplyResources(this._hostColumn, "_hostColumn");
            this._hostColumn.Name = "_hostColumn";
            this._hostColumn.ReadOnly = true;
            // 
            // _ipColumn
            // 
            this._ipColumn.DataPropertyName = "IP";
            resources.ApplyResources(this._ipColumn, "_ipColumn");
            this._ipColumn.Name = "_ipColumn";
            // 
            // _netmaskColumn
            // 
            this._netmaskColumn.DataPropertyName = "Netmask";
            resources.ApplyResources(this._netmaskColumn, "_netmaskColumn");
            this._netmaskColumn.Name = "_netmaskColumn";
            // 
            // _gatewayColumn
            // 
            this._gatewayColumn.DataPropertyName = "Gateway";
            resources.ApplyResources(this._gatewayColumn, "_gatewayColumn");
            this._gatewayColumn.Name = "_gatewayColumn";
            // 
            // _dnsColumn
            // 
            this._dnsColumn.DataPropertyName = "Dns";
            resources.ApplyResources(this._dnsColumn, "_dnsColumn");
            this._dnsColumn.Name = "_dnsColumn";
            // 
            // NetworkParametersControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._errorPanel);
            this.Controls.Add(this._settingsGrid);
            this.Name = "NetworkParametersControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningIcon)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this._settingsGrid)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.DataGridView _settingsGrid;
        private System.Windows.Forms.TableLayoutPanel _errorPanel;
        private System.Windows.Forms.PictureBox _warningIcon;
        private System.Windows.Forms.Label _errorText;
        private System.Windows.Forms.DataGridViewTextBoxColumn _hostColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _ipColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _netmaskColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _gatewayColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn _dnsColumn;
    }
}
