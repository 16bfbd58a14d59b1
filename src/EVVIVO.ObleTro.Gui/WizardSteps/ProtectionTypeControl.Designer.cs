using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public partial class ProtectionTypeControl
    {
        private System.ComponentModel.IContainer components;
        private TableLayoutPanel _mainLayout;
        private RadioButton _endpointProtection;
        private RadioButton _networkProtection;
        private RadioButton _svmVersionsList;
        private LinkLabel _tradeMarksLinkLabel;

        /// <summary>Освободить все используемые ресурсы.</summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Код, автоматически созданный конструктором компонентов

        /// <summary>
        /// Обязательный метод для поддержки конструктора - не изменяйте
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProtectionTypeControl));
            this._mainLayout = new System.Windows.Forms.TableLayoutPanel();
            this._endpointProtection = new System.Windows.Forms.RadioButton();
            this._networkProtection = new System.Windows.Forms.RadioButton();
            this._svmVersionsList = new System.Windows.Forms.RadioButton();
            this._tradeMarksLinkLabel = new System.Windows.Forms.LinkLabel();
            this._mainLayout.SuspendLayout();
            this.SuspendLayout();
            // 
            // _mainLayout
            // 
            resources.ApplyResources(this._mainLayout, "_mainLayout");
            this._mainLayout.Controls.Add(this._endpointProtection, 0, 0);
            this._mainLayout.Controls.Add(this._networkProtection, 0, 1);
            this._mainLayout.Controls.Add(this._svmVersionsList, 0, 2);
            this._mainLayout.Name = "_mainLayout";
            // 
            // _endpointProtection
            // 
            resources.ApplyResources(this._endpointProtection, "_endpointProtection");
            this._endpointProtection.Checked = true;
            this._endpointProtection.Name = "_endpointProtection";
            this._endpointProtection.TabStop = true;
            this._endpointProtection.UseVisualStyleBackColor = true;
            // 
            // _networkProtection
            // 
            resources.ApplyResources(this._networkProtection, "_networkProtection");
            this._networkProtection.Name = "_networkProtection";
            this._networkProtection.TabStop = true;
            this._networkProtection.UseVisualStyleBackColor = true;
            // 
            // _svmVersionsList
            // 
            resources.ApplyResources(this._svmVersionsList, "_svmVersionsList");
            this._svmVersionsList.Name = "_svmVersionsList";
            this._svmVersionsList.TabStop = true;
            this._svmVersionsList.UseVisualStyleBackColor = true;
            // 
            // _tradeMarksLinkLabel
            // 
            resources.ApplyResources(this._tradeMarksLinkLabel, "tradeSignLinkLabel");
            this._tradeMarksLinkLabel.Name = "tradeSignLinkLabel";
            this._tradeMarksLinkLabel.TabStop = true;
            this._tradeMarksLinkLabel.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.tradeMarksLinkLabel_LinkClicked);
            // 
            // ProtectionTypeControl
            // 
            this.Controls.Add(this._tradeMarksLinkLabel);
            this.Controls.Add(this._mainLayout);
            this.Name = "ProtectionTypeControl";
            resources.ApplyResources(this, "$this");
            this._mainLayout.ResumeLayout(false);
            this._mainLayout.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
