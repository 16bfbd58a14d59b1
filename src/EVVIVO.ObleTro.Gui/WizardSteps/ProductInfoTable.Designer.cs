namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    partial class ProductInfoTable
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProductInfoTable));
            this._mainTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this._productNameLabel = new System.Windows.Forms.Label();
            this._productVersionLabel = new System.Windows.Forms.Label();
            this._productName = new System.Windows.Forms.Label();
            this._productVersion = new System.Windows.Forms.Label();
            this._sizeOnDiskLabel = new System.Windows.Forms.Label();
            this._sizeOnDisk = new System.Windows.Forms.Label();
            this._ovaImageSize = new System.Windows.Forms.Label();
            this._productPublisher = new System.Windows.Forms.Label();
            this._ovaImageSizeLabel = new System.Windows.Forms.Label();
            this._productPublisherLabel = new System.Windows.Forms.Label();
            this._productDescriptionLabel = new System.Windows.Forms.Label();
            this._productDescription = new System.Windows.Forms.Label();
            this._productVendor = new System.Windows.Forms.Label();
            this._productVendorLabel = new System.Windows.Forms.Label();
            this._svmVersionLabel = new System.Windows.Forms.Label();
            this._svmVersion = new System.Windows.Forms.Label();
            this._errorLayout = new System.Windows.Forms.TableLayoutPanel();
            this._warningPicture = new System.Windows.Forms.PictureBox();
            this._errorText = new System.Windows.Forms.Label();
            this._mainTableLayoutPanel.SuspendLayout();
            this._errorLayout.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).BeginInit();
            this.SuspendLayout();
            // 
            // _mainTableLayoutPanel
            // 
            resources.ApplyResources(this._mainTableLayoutPanel, "_mainTableLayoutPanel");
            this._mainTableLayoutPanel.Controls.Add(this._productNameLabel, 0, 0);
            this._mainTableLayoutPanel.Controls.Add(this._productVersionLabel, 0, 1);
            this._mainTableLayoutPanel.Controls.Add(this._productName, 1, 0);
            this._mainTableLayoutPanel.Controls.Add(this._productVersion, 1, 1);
            this._mainTableLayoutPanel.Controls.Add(this._sizeOnDiskLabel, 0, 7);
            this._mainTableLayoutPanel.Controls.Add(this._sizeOnDisk, 1, 7);
            this._mainTableLayoutPanel.Controls.Add(this._ovaImageSize, 1, 6);
            this._mainTableLayoutPanel.Controls.Add(this._productPublisher, 1, 5);
            this._mainTableLayoutPanel.Controls.Add(this._ovaImageSizeLabel, 0, 6);
            this._mainTableLayoutPanel.Controls.Add(this._productPublisherLabel, 0, 5);
            this._mainTableLayoutPanel.Controls.Add(this._productDescriptionLabel, 0, 4);
            this._mainTableLayoutPanel.Controls.Add(this._productDescription, 1, 4);
            this._mainTableLayoutPanel.Controls.Add(this._productVendor, 1, 3);
            this._mainTableLayoutPanel.Controls.Add(this._productVendorLabel, 0, 3);
            this._mainTableLayoutPanel.Controls.Add(this._svmVersionLabel, 0, 2);
            this._mainTableLayoutPanel.Controls.Add(this._svmVersion, 1, 2);
            this._mainTableLayoutPanel.Name = "_mainTableLayoutPanel";
            // 
            // _productNameLabel
            // 
            resources.ApplyResources(this._productNameLabel, "_productNameLabel");
            this._productNameLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._productNameLabel.Name = "_productNameLabel";
            // 
            // _productVersionLabel
            // 
            resources.ApplyResources(this._productVersionLabel, "_productVersionLabel");
            this._productVersionLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._productVersionLabel.Name = "_productVersionLabel";
            // 
            // _productName
            // 
            resources.ApplyResources(this._productName, "_productName");
            this._productName.MinimumSize = new System.Drawing.Size(0, 25);
            this._productName.Name = "_productName";
            // 
            // _productVersion
            // 
            resources.ApplyResources(this._productVersion, "_productVersion");
            this._productVersion.MinimumSize = new System.Drawing.Size(0, 25);
            this._productVersion.Name = "_productVersion";
            // 
            // _sizeOnDiskLabel
            // 
            resources.ApplyResources(this._sizeOnDiskLabel, "_sizeOnDiskLabel");
            this._sizeOnDiskLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._sizeOnDiskLabel.Name = "_sizeOnDiskLabel";
            // 
            // _sizeOnDisk
            // 
            resources.ApplyResources(this._sizeOnDisk, "_sizeOnDisk");
            this._sizeOnDisk.MinimumSize = new System.Drawing.Size(0, 25);
            this._sizeOnDisk.Name = "_sizeOnDisk";
            // 
            // _ovaImageSize
            // 
            resources.ApplyResources(this._ovaImageSize, "_ovaImageSize");
            this._ovaImageSize.MinimumSize = new System.Drawing.Size(0, 25);
            this._ovaImageSize.Name = "_ovaImageSize";
            // 
            // _productPublisher
            // 
            resources.ApplyResources(this._productPublisher, "_productPublisher");
            this._productPublisher.MinimumSize = new System.Drawing.Size(0, 25);
            this._productPublisher.Name = "_productPublisher";
            // 
            // _ovaImageSizeLabel
            // 
            resources.ApplyResources(this._ovaImageSizeLabel, "_ovaImageSizeLabel");
            this._ovaImageSizeLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._ovaImageSizeLabel.Name = "_ovaImageSizeLabel";
            // 
            // _productPublisherLabel
            // 
            resources.ApplyResources(this._productPublisherLabel, "_productPublisherLabel");
            this._productPublisherLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._productPublisherLabel.Name = "_productPublisherLabel";
            // 
            // _productDescriptionLabel
            // 
            resources.ApplyResources(this._productDescriptionLabel, "_productDescriptionLabel");
            this._productDescriptionLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._productDescriptionLabel.Name = "_productDescriptionLabel";
            // 
            // _productDescription
            // 
            resources.ApplyResources(this._productDescription, "_productDescription");
            this._productDescription.MinimumSize = new System.Drawing.Size(0, 25);
            this._productDescription.Name = "_productDescription";
            // 
            // _productVendor
            // 
            resources.ApplyResources(this._productVendor, "_productVendor");
            this._productVendor.MinimumSize = new System.Drawing.Size(0, 25);
            this._productVendor.Name = "_productVendor";
            // 
            // _productVendorLabel
            // 
            resources.ApplyResources(this._productVendorLabel, "_productVendorLabel");
            this._productVendorLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._productVendorLabel.Name = "_productVendorLabel";
            // 
            // _svmVersionLabel
            // 
            resources.ApplyResources(this._svmVersionLabel, "_svmVersionLabel");
            this._svmVersionLabel.MaximumSize = new System.Drawing.Size(250, 0);
            this._svmVersionLabel.Name = "_svmVersionLabel";
            // 
            // _svmVersion
            // 
            resources.ApplyResources(this._svmVersion, "_svmVersion");
            this._svmVersion.MinimumSize = new System.Drawing.Size(0, 25);
            this._svmVersion.Name = "_svmVersion";
            // 
            // _errorLayout
            // 
            resources.ApplyResources(this._errorLayout, "_errorLayout");
            this._errorLayout.Controls.Add(this._warningPicture, 0, 0);
            this._errorLayout.Controls.Add(this._errorText, 1, 0);
            this._errorLayout.Name = "_errorLayout";
            // 
            // _warningPicture
            // 
            resources.ApplyResources(this._warningPicture, "_warningPicture");
            this._warningPicture.Image = global::EVVIVO.ObleTro.Gui.Properties.Resources.IconWarning;
            this._warningPicture.Name = "_warningPicture";
            this._warningPicture.TabStop = false;
            // 
            // _errorText
            // 
            resources.ApplyResources(this._errorText, "_errorText");
            this._errorText.Name = "_errorText";
            // 
            // ProductInfoTable
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._mainTableLayoutPanel);
            this.Controls.Add(this._errorLayout);
            this.Name = "ProductInfoTable";
            this._mainTableLayoutPanel.ResumeLayout(false);
            this._mainTableLayoutPanel.PerformLayout();
            this._errorLayout.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this._warningPicture)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TableLayoutPanel _mainTableLayoutPanel;
        private System.Windows.Forms.Label _productNameLabel;
        private System.Windows.Forms.Label _productVersionLabel;
        private System.Windows.Forms.Label _productName;
        private System.Windows.Forms.Label _productVersion;
        private System.Windows.Forms.Label _sizeOnDiskLabel;
        private System.Windows.Forms.Label _sizeOnDisk;
        private System.Windows.Forms.Label _ovaImageSize;
        private System.Windows.Forms.Label _productPublisher;
        private System.Windows.Forms.Label _ovaImageSizeLabel;
        private System.Windows.Forms.Label _productPublisherLabel;
        private System.Windows.Forms.Label _productDescriptionLabel;
        private System.Windows.Forms.Label _productDescription;
        private System.Windows.Forms.Label _productVendor;
        private System.Windows.Forms.Label _productVendorLabel;
        private System.Windows.Forms.Label _svmVersionLabel;
        private System.Windows.Forms.Label _svmVersion;
        private System.Windows.Forms.TableLayoutPanel _errorLayout;
        private System.Windows.Forms.PictureBox _warningPicture;
        private System.Windows.Forms.Label _errorText;
    }
}
