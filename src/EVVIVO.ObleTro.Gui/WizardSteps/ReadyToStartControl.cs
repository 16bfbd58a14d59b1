/*
 * Wizard step that only shows a ready-to-deploy label and instructions text. Its next step, a
 * DeployProcessControl, is created in the constructor with this control as its previous step.
 */
using System.ComponentModel;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps
{
    public class ReadyToStartControl : WizardStepControl
    {
        private IContainer components;
        private Label _readyLabel;

        public ReadyToStartControl(StepsCommunicationObject communication, WizardStepControl previous)
            : base(communication, previous)
        {
            InitializeComponent();
            // The next step exists from construction on, sharing the same communication object.
            NextStep = new DeployProcessControl(communication, this);
        }

        public override string Instructions
        {
            get
            {
                return Resources.ReadyToDeploy;
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; child controls go through
            // base.Dispose.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(ReadyToStartControl));
            _readyLabel = new Label();
            SuspendLayout();

            resources.ApplyResources(_readyLabel, "_readyLabel");
            _readyLabel.Name = "_readyLabel";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(_readyLabel);
            Name = "ReadyToStartControl";
            ResumeLayout(false);
        }
    }
}
