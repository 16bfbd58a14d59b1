/*
 * Wizard step that shows a list of warning messages beside a warning icon; the caller supplies
 * both neighbouring steps, so the step itself only displays text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public class WarningsControl : WizardStepControl
    {
        private IContainer components;
        private Label _warningsLabel;
        private TableLayoutPanel _summaryPanel;
        private Label _summary;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            PictureBox pictureBox1;
            ComponentResourceManager resources = new ComponentResourceManager(typeof(WarningsControl));
            _summary = new Label();
            _summaryPanel = new TableLayoutPanel();
            _warningsLabel = new Label();
            pictureBox1 = new PictureBox();
            ((ISupportInitialize)pictureBox1).BeginInit();
            _summaryPanel.SuspendLayout();
            SuspendLayout();
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Resources.IconWarning;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;
            // 
            // _summary
            // 
            resources.ApplyResources(_summary, "_summary");
            _summary.Name = "_summary";
            // 
            // _summaryPanel
            // 
            resources.ApplyResources(_summaryPanel, "_summaryPanel");
            _summaryPanel.Controls.Add(_summary, 1, 0);
            _summaryPanel.Controls.Add(pictureBox1, 0, 0);
            _summaryPanel.Controls.Add(_warningsLabel, 1, 1);
            _summaryPanel.Name = "_summaryPanel";
            // 
            // _warningsLabel
            // 
            resources.ApplyResources(_warningsLabel, "_warningsLabel");
            _warningsLabel.Name = "_warningsLabel";
            // 
            // WarningsControl
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_summaryPanel);
            Name = "WarningsControl";
            ((ISupportInitialize)pictureBox1).EndInit();
            _summaryPanel.ResumeLayout(false);
            _summaryPanel.PerformLayout();
            ResumeLayout(false);
        }

        public WarningsControl(WizardStepControl previousStep, WizardStepControl nextStep,
                               IEnumerable<string> warnings)
        {
            InitializeComponent();
            PreviousStep = previousStep;
            NextStep = nextStep;

            string delimeter = Environment.NewLine + Environment.NewLine;
            // Each message gets a " - " prefix and messages are separated by one blank line, so
            // warnings A and B give " - A", an empty line, then " - B"; no warnings leaves the
            // label empty.
            this._warningsLabel.Text = string.Join(delimeter, warnings.Select(msg => " - " + msg).ToArray());
        }

        public override string Instructions
        {
            get
            {
                return Resources.StepWarnings;
            }
        }
    }
}
