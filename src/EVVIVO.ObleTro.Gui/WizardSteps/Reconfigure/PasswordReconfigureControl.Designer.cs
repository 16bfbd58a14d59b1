using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    public partial class PasswordReconfigureControl
    {
        private System.ComponentModel.IContainer components;

        private TableLayoutPanel _layoutPanel;
        private Label _header;
        private RadioButton _noChangesChoice;
        private RadioButton _changeChoice;
        private Label _newPasswordLabel;
        private Label _confirmLabel;
        private TextBox _passwordInput;
        private TextBox _confirmInput;
        private TableLayoutPanel _passwordPanel;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PasswordReconfigureControl));
            this._layoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._header = new System.Windows.Forms.Label();
            this._noChangesChoice = new System.Windows.Forms.RadioButton();
            this._changeChoice = new System.Windows.Forms.RadioButton();
            this._passwordPanel = new System.Windows.Forms.TableLayoutPanel();
            this._confirmLabel = new System.Windows.Forms.Label();
            this._confirmInput = new System.Windows.Forms.TextBox();
            this._newPasswordLabel = new System.Windows.Forms.Label();
            this._passwordInput = new System.Windows.Forms.TextBox();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._layoutPanel.SuspendLayout();
            this._passwordPanel.SuspendLayout();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _layoutPanel
            // 
            resources.ApplyResources(this._layoutPanel, "_layoutPanel");
            this._layoutPanel.Controls.Add(this._header, 0, 0);
            this._layoutPanel.Controls.Add(this._noChangesChoice, 0, 1);
            this._layoutPanel.Controls.Add(this._changeChoice, 0, 2);
            this._layoutPanel.Controls.Add(this._passwordPanel, 0, 3);
            this._layoutPanel.Name = "_layoutPanel";
            // 
            // _header
            // 
            resources.ApplyResources(this._header, "_header");
            this._layoutPanel.SetColumnSpan(this._header, 2);
            this._header.Name = "_header";
            // 
            // _noChangesChoice
            // 
            resources.ApplyResources(this._noChangesChoice, "_noChangesChoice");
            this._noChangesChoice.Checked = true;
            this._noChangesChoice.Name = "_noChangesChoice";
            this._noChangesChoice.TabStop = true;
            this._noChangesChoice.UseVisualStyleBackColor = true;
            // 
            // _changeChoice
            // 
            resources.ApplyResources(this._changeChoice, "_changeChoice");
            this._changeChoice.Name = "_changeChoice";
            this._changeChoice.UseVisualStyleBackColor = true;
            this._changeChoice.CheckedChanged += new System.EventHandler(this.ChangeChoiceCheckedChanged);
            // 
            // _passwordPanel
            // 
            resources.ApplyResources(this._passwordPanel, "_passwordPanel");
            this._layoutPanel.SetColumnSpan(this._passwordPanel, 2);
            this._passwordPanel.Controls.Add(this._confirmLabel, 0, 1);
            this._passwordPanel.Controls.Add(this._confirmInput, 1, 1);
            this._passwordPanel.Controls.Add(this._newPasswordLabel, 0, 0);
            this._passwordPanel.Controls.Add(this._passwordInput, 1, 0);
            this._passwordPanel.Controls.Add(this._errorPanel, 1, 2);
            this._passwordPanel.Name = "_passwordPanel";
            // 
            // _confirmLabel
            // 
            resources.ApplyResources(this._confirmLabel, "_confirmLabel");
            this._confirmLabel.Name = "_confirmLabel";
            // 
            // _confirmInput
            // 
            resources.ApplyResources(this._confirmInput, "_confirmInput");
            this._confirmInput.Name = "_confirmInput";
            this._confirmInput.TextChanged += new System.EventHandler(this.PasswordsTextChanged);
            // 
            // _newPasswordLabel
            // 
            resources.ApplyResources(this._newPasswordLabel, "_newPasswordLabel");
            this._newPasswordLabel.Name = "_newPasswordLabel";
            // 
            // _passwordInput
            // 
            resources.ApplyResources(this._passwordInput, "_passwordInput");
            this._passwordInput.Name = "_passwordInput";
            this._passwordInput.TextChanged += new System.EventHandler(this.PasswordsTextChanged);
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
            // PasswordReconfigureControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._layoutPanel);
            this.Name = "PasswordReconfigureControl";
            this.ParentChanged += new System.EventHandler(this.ControlParentChanged);
            this._layoutPanel.ResumeLayout(false);
            this._layoutPanel.PerformLayout();
            this._passwordPanel.ResumeLayout(false);
            this._passwordPanel.PerformLayout();
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
