/*
 * Confirmation step shown before machines are removed or updated, with a warning icon, a machine
 * count and confirmation text. The update flag picks the instructions and the count message. In
 * the update case it also replaces the warning and confirm texts that InitializeComponent loaded.
 * The texts are filled in on ParentChanged, so the count reflects
 * CommunicationObject.MachineChanges when the control is placed. The next step is always a
 * DeployProcessControl.
 */
using System.ComponentModel;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Removal
{
    public class RemovalWarningControl : WizardStepControl
    {
        private IContainer components;
        private Label _machineCount;
        private Label _attentionLabel;
        private Label _confirmLabel;
        private PictureBox pictureBox1;
        private TableLayoutPanel tableLayoutPanel1;

        private readonly bool _isUpdateAction;

        public RemovalWarningControl(StepsCommunicationObject communication, WizardStepControl previousStep, bool isUpdateAction = false)
            : base(communication, previousStep)
        {
            InitializeComponent();
            // Set before any ParentChanged can fire, so the handler sees the right mode.
            _isUpdateAction = isUpdateAction;
            NextStep = new DeployProcessControl(CommunicationObject, this);
        }

        public override string Instructions
        {
            get
            {
                return _isUpdateAction ? Resources.ConfirmVmUpdate : Resources.ConfirmVmRemoval;
            }
        }

        private void ControlParentChanged(object sender, System.EventArgs e)
        {
            // ParentChanged also fires when the control is removed; then there is nothing to
            // update.
            if (Parent == null)
            {
                return;
            }

            var message = _isUpdateAction ? Resources.UpdateMachineCount : Resources.RemovalMachineCount;
            // Reads the count each time the control is placed, e.g. 3 changes give the message
            // formatted with 3.
            _machineCount.Text =
                string.Format(message, CommunicationObject.MachineChanges.Count);

            if (_isUpdateAction)
            {
                _attentionLabel.Text = Messages.UpdateWarningMessage;
                _confirmLabel.Text = Messages.UpdateWarningConfirm;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a two-column table: the count spans row 0, the icon and warning text share row 1,
        /// and the confirm text spans row 2.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(RemovalWarningControl));
            _machineCount = new Label();
            _attentionLabel = new Label();
            _confirmLabel = new Label();
            pictureBox1 = new PictureBox();
            tableLayoutPanel1 = new TableLayoutPanel();
            ((ISupportInitialize)pictureBox1).BeginInit();
            tableLayoutPanel1.SuspendLayout();
            SuspendLayout();

            resources.ApplyResources(_machineCount, "_machineCount");
            tableLayoutPanel1.SetColumnSpan(_machineCount, 2);
            _machineCount.Name = "_machineCount";

            resources.ApplyResources(_attentionLabel, "_attentionLabel");
            _attentionLabel.Name = "_attentionLabel";

            resources.ApplyResources(_confirmLabel, "_confirmLabel");
            tableLayoutPanel1.SetColumnSpan(_confirmLabel, 2);
            _confirmLabel.Name = "_confirmLabel";

            pictureBox1.Image = Resources.IconWarning;
            resources.ApplyResources(pictureBox1, "pictureBox1");
            pictureBox1.Name = "pictureBox1";
            pictureBox1.TabStop = false;

            resources.ApplyResources(tableLayoutPanel1, "tableLayoutPanel1");
            tableLayoutPanel1.Controls.Add(_machineCount, 0, 0);
            tableLayoutPanel1.Controls.Add(_confirmLabel, 0, 2);
            tableLayoutPanel1.Controls.Add(pictureBox1, 0, 1);
            tableLayoutPanel1.Controls.Add(_attentionLabel, 1, 1);
            tableLayoutPanel1.Name = "tableLayoutPanel1";

            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tableLayoutPanel1);
            Name = "RemovalWarningControl";
            ParentChanged += ControlParentChanged;
            ((ISupportInitialize)pictureBox1).EndInit();
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel1.PerformLayout();
            ResumeLayout(false);
        }
    }
}
