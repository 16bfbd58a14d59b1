using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public partial class SelectNetExtActionControl
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.TableLayoutPanel _mainLayout;
        private Controls.WrappingRadioButton _installRadioButton;
        private Controls.WrappingRadioButton _removeRadioButton;
        private System.Windows.Forms.Label _actionsDescriptionLabel;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectNetExtActionControl));
            this._mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this._installRadioButton = new EVVIVO.ObleTro.Gui.Controls.WrappingRadioButton();
            this._removeRadioButton = new EVVIVO.ObleTro.Gui.Controls.WrappingRadioButton();
            this._actionsDescriptionLabel = new System.Windows.Forms.Label();
            this._mainLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainLayout
            // 
            resources.ApplyResources(this._mainLayout, "_mainLayout");
            this._mainLayout.Controls.Add(this._removeRadioButton, 0, 3);
            this._mainLayout.Controls.Add(this._installRadioButton, 0, 2);
            this._mainLayout.Controls.Add(this._actionsDescriptionLabel, 0, 0);
            this._mainLayout.Name = "_mainLayout";
            // 
            // _installRadioButton
            // 
            resources.ApplyResources(this._installRadioButton, "_installRadioButton");
            this._installRadioButton.Name = "_installRadioButton";
            this._installRadioButton.TabStop = true;
            this._installRadioButton.UseVisualStyleBackColor = true;
            // 
            // _removeRadioButton
            // 
            resources.ApplyResources(this._removeRadioButton, "_removeRadioButton");
            this._removeRadioButton.Name = "_removeRadioButton";
            this._removeRadioButton.TabStop = true;
            this._removeRadioButton.UseVisualStyleBackColor = true;
            // 
            // _actionsDescriptionLabel
            // 
            resources.ApplyResources(this._actionsDescriptionLabel, "_actionsDescriptionLabel");
            this._actionsDescriptionLabel.Name = "_actionsDescriptionLabel";
            // 
            // SelectNetExtActionControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._mainLayout);
            this.Name = "SelectNetExtActionControl";
            this._mainLayout.ResumeLayout(false);
            this._mainLayout.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

    }
}
