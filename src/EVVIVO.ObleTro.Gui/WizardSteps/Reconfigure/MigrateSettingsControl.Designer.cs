namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
	partial class MigrateSettingsControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MigrateSettingsControl));
            this._layotPanel = new System.Windows.Forms.TableLayoutPanel();
            this._header = new System.Windows.Forms.Label();
            this._preparationImpossibleWarningPanel = new System.Windows.Forms.TableLayoutPanel();
            this._preparationIsImpossibleLabel = new System.Windows.Forms.Label();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel3 = new System.Windows.Forms.TableLayoutPanel();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._klconfigCaption = new System.Windows.Forms.Label();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._prepareRadioButton = new System.Windows.Forms.RadioButton();
            this._dontPrepareRadioButton = new System.Windows.Forms.RadioButton();
            this._migrateSettingsCheckBox = new System.Windows.Forms.CheckBox();
            this._layotPanel.SuspendLayout();
            this._preparationImpossibleWarningPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel3.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _layotPanel
            // 
            resources.ApplyResources(this._layotPanel, "_layotPanel");
            this._layotPanel.Controls.Add(this._header, 0, 0);
            this._layotPanel.Controls.Add(this._preparationImpossibleWarningPanel, 1, 2);
            this._layotPanel.Controls.Add(this.tableLayoutPanel1, 0, 1);
            this._layotPanel.Name = "_layotPanel";
            // 
            // _header
            // 
            resources.ApplyResources(this._header, "_header");
            this._layotPanel.SetColumnSpan(this._header, 3);
            this._header.Name = "_header";
            // 
            // _preparationImpossibleWarningPanel
            // 
            resources.ApplyResources(this._preparationImpossibleWarningPanel, "_preparationImpossibleWarningPanel");
            this._layotPanel.SetColumnSpan(this._preparationImpossibleWarningPanel, 2);
            this._preparationImpossibleWarningPanel.Controls.Add(this._preparationIsImpossibleLabel, 1, 0);
            this._preparationImpossibleWarningPanel.Controls.Add(this._warningPicture, 0, 0);
            this._preparationImpossibleWarningPanel.Name = "_preparationImpossibleWarningPanel";
            // 
            // _preparationIsImpossibleLabel
            // 
            resources.ApplyResources(this._preparationIsImpossibleLabel, "_preparationIsImpossibleLabel");
            this._preparationIsImpossibleLabel.Name = "_preparationIsImpossibleLabel";
            // 
            // _warningPicture
            // 
            this._warningPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._warningPicture, "_warningPicture");
            this._warningPicture.Name = "_warningPicture";
            this._warningPicture.TabStop = false;
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this._layotPanel.SetColumnSpan(this.tableLayoutPanel1, 3);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel3, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this._prepareRadioButton, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this._dontPrepareRadioButton, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // tableLayoutPanel3
            // 
            resources.ApplyResources(this.tableLayoutPanel3, "tableLayoutPanel3");
            this.tableLayoutPanel3.Controls.Add(this._passwordInput, 1, 0);
            this.tableLayoutPanel3.Controls.Add(this._klconfigCaption, 0, 0);
            this.tableLayoutPanel3.Controls.Add(this._errorPanel, 1, 1);
            this.tableLayoutPanel3.Name = "tableLayoutPanel3";
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.InputChanged);
            // 
            // _klconfigCaption
            // 
            resources.ApplyResources(this._klconfigCaption, "_klconfigCaption");
            this._klconfigCaption.Name = "_klconfigCaption";
            // 
            // _errorPanel
            // 
            resources.ApplyResources(this._errorPanel, "_errorPanel");
            this._errorPanel.Controls.Add(this._errorPicture, 0, 0);
            this._errorPanel.Controls.Add(this._errorMessage, 1, 0);
            this._errorPanel.Name = "_errorPanel";
            // 
            // _errorPicture
            // 
            this._errorPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // _prepareRadioButton
            // 
            resources.ApplyResources(this._prepareRadioButton, "_prepareRadioButton");
            this._prepareRadioButton.Name = "_prepareRadioButton";
            this._prepareRadioButton.TabStop = true;
            this._prepareRadioButton.UseVisualStyleBackColor = true;
            this._prepareRadioButton.CheckedChanged += new System.EventHandler(this._prepareRadioButton_CheckedChanged);
            // 
            // _dontPrepareRadioButton
            // 
            resources.ApplyResources(this._dontPrepareRadioButton, "_dontPrepareRadioButton");
            this._dontPrepareRadioButton.Name = "_dontPrepareRadioButton";
            this._dontPrepareRadioButton.TabStop = true;
            this._dontPrepareRadioButton.UseVisualStyleBackColor = true;
            this._dontPrepareRadioButton.CheckedChanged += new System.EventHandler(this._dontPrepareRadioButton_CheckedChanged);
            // 
            // _migrateSettingsCheckBox
            // 
            resources.ApplyResources(this._migrateSettingsCheckBox, "_migrateSettingsCheckBox");
            this._migrateSettingsCheckBox.Name = "_migrateSettingsCheckBox";
            // 
            // MigrateSettingsControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._layotPanel);
            this.Name = "MigrateSettingsControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._layotPanel.ResumeLayout(false);
            this._layotPanel.PerformLayout();
            this._preparationImpossibleWarningPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel3.ResumeLayout(false);
            this.tableLayoutPanel3.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.TableLayoutPanel _layotPanel;
		private System.Windows.Forms.CheckBox _migrateSettingsCheckBox;
		private System.Windows.Forms.Label _preparationIsImpossibleLabel;
		private System.Windows.Forms.TableLayoutPanel _preparationImpossibleWarningPanel;
		private System.Windows.Forms.PictureBox _warningPicture;
		private System.Windows.Forms.Label _header;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel3;
		private System.Windows.Forms.TextBox _passwordInput;
		private System.Windows.Forms.Label _klconfigCaption;
		private System.Windows.Forms.TableLayoutPanel _errorPanel;
		private System.Windows.Forms.PictureBox _errorPicture;
		private System.Windows.Forms.Label _errorMessage;
		private System.Windows.Forms.RadioButton _prepareRadioButton;
		private System.Windows.Forms.RadioButton _dontPrepareRadioButton;
	}
}
