using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public partial class OvaControl
    {
        private System.ComponentModel.IContainer components;
        private Label _ovaFilePrompt;
        private TextBox _ovaPathTextBox;
        private Button _browseButton;
        private TableLayoutPanel _errorPanel;
        private PictureBox _errorPicture;
        private Label _errorMessage;
        private ProductInfoTable _productInfoTable;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OvaControl));
            this._ovaFilePrompt = new System.Windows.Forms.Label();
            this._ovaPathTextBox = new System.Windows.Forms.TextBox();
            this._browseButton = new System.Windows.Forms.Button();
            this._errorPanel = new System.Windows.Forms.TableLayoutPanel();
            this._errorPicture = new System.Windows.Forms.PictureBox();
            this._errorMessage = new System.Windows.Forms.Label();
            this._productInfoTable = new EVVIVO.ObleTro.Gui.WizardSteps.ProductInfoTable();
            this._errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _ovaFilePrompt
            // 
            resources.ApplyResources(this._ovaFilePrompt, "_ovaFilePrompt");
            this._ovaFilePrompt.Name = "_ovaFilePrompt";
            // 
            // _ovaPathTextBox
            // 
            resources.ApplyResources(this._ovaPathTextBox, "_ovaPathTextBox");
            this._ovaPathTextBox.Name = "_ovaPathTextBox";
            this._ovaPathTextBox.TextChanged += new System.EventHandler(this.OnPathChanged);
            // 
            // _browseButton
            // 
            resources.ApplyResources(this._browseButton, "_browseButton");
            this._browseButton.Name = "_browseButton";
            this._browseButton.UseVisualStyleBackColor = true;
            this._browseButton.Click += new System.EventHandler(this.OnBrowseClick);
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
            this._errorPicture.Image = Resources.IconWarning;
            resources.ApplyResources(this._errorPicture, "_errorPicture");
            this._errorPicture.Name = "_errorPicture";
            this._errorPicture.TabStop = false;
            // 
            // _errorMessage
            // 
            resources.ApplyResources(this._errorMessage, "_errorMessage");
            this._errorMessage.Name = "_errorMessage";
            // 
            // _productInfoTable
            // 
            resources.ApplyResources(this._productInfoTable, "_productInfoTable");
            this._productInfoTable.Name = "_productInfoTable";
            // 
            // OvaControl
            // 
            this.Controls.Add(this._productInfoTable);
            this.Controls.Add(this._errorPanel);
            this.Controls.Add(this._browseButton);
            this.Controls.Add(this._ovaPathTextBox);
            this.Controls.Add(this._ovaFilePrompt);
            this.Name = "OvaControl";
            resources.ApplyResources(this, "$this");
            this._errorPanel.ResumeLayout(false);
            this._errorPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this._errorPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
