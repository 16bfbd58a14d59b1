/*
 * A wizard step that shows a start message for reconfiguration. When the user confirms, it moves
 * on to the deploy process step.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Reconfigure
{
    public class ReadyToReconfigureControl : WizardStepControl
    {
        private IContainer components = null;
        private Label _startmessage;

        protected override void Dispose( bool disposing )
        {
            if ( disposing && ( components != null ) )
            {
                components.Dispose( );
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent( )
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReadyToReconfigureControl));
            this._startmessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // _startmessage
            // 
            resources.ApplyResources(this._startmessage, "_startmessage");
            this._startmessage.Name = "_startmessage";
            // 
            // ReadyToReconfigureControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._startmessage);
            this.Name = "ReadyToReconfigureControl";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Instruction text shown for this step, taken from resources.
        /// </summary>
        public override string Instructions
        {
            get { return Properties.Resources.StartReconfigure; }
        }

        public ReadyToReconfigureControl( StepsCommunicationObject communication, WizardStepControl previous )
            : base( communication, previous )
        {
            InitializeComponent( );
        }

        public override bool HandleInput( )
        {
            // A new deploy step is created on each call, with this step as its previous step.
            // Returning true always accepts the input.
            NextStep = new DeployProcessControl( CommunicationObject, this );
            return true;
        }
    }
}
