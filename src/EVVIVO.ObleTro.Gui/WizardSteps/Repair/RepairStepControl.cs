/*
 * Wizard step that runs the repair and shows its progress. Attaching the control to a parent
 * starts RegistrationRepairHelper.Repair on the shared RepairData. The helper's events drive the
 * progress bar and make the current stage's label bold. Each failed task is logged and appended to
 * data.errors, and processing is told to continue. The finished event records any operation error
 * and completes the step.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.Properties;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class RepairStepControl : WizardStepControl
    {
        public RepairStepControl(StepsCommunicationObject comm, WizardStepControl prev)
            : base(comm, prev)
        {
            InitializeComponent();

            NextStep = new RepairResultsControl(CommunicationObject, this);

            _stage1ProgressLabel.Text = Resources.Repair_ActivatingNorvevel;
            _stage2ProgressLabel.Text = Resources.Repair_DeactivatingOtherAppliance;
            _stage3ProgressLabel.Text = Resources.Repair_DeactivatingIncorrectAppliances;

            // The labels are kept in stage order so that SetBoldLabel can reset every label except
            // the active one.
            _stageLabels.Add(_stage1ProgressLabel);
            _stageLabels.Add(_stage2ProgressLabel);
            _stageLabels.Add(_stage3ProgressLabel);

            _helper = new RegistrationRepairHelper();
            _helper.OnProgressChanged += _helper_OnProgressChanged;
            _helper.OnProgressDescriptionChanged += _helper_OnProgressDescriptionChanged;
            _helper.OnOperationFinished += _helper_OnOperationFinished;
            _helper.OnError += _helper_OnError;
        }

        /// <summary>
        /// Static, so every instance shares the same two fonts.
        /// </summary>
        private static Font _normalFont = SystemFonts.DefaultFont;
        private static Font _boldFont = new Font(_normalFont, FontStyle.Bold);
        private readonly List<Label> _stageLabels = new List<Label>(); 
        private readonly RegistrationRepairHelper _helper;

        public override string Instructions
        {
            get { return Resources.Repair_RepairStep; }
        }

        public override bool SkipOnBack
        {
            get { return true; }
        }

        private void RepairStepControl_ParentChanged(object sender, EventArgs e)
        {
            if (Parent == null)
            {
                return;
            }

            StartStep();
        }

        private void StartStep()
        {
            RaiseLongLoadStarted();
            // Navigation is signalled with both flags false while the repair runs.
            RaiseNavigationEvent(false, false);

            _helper.Repair(CommunicationObject.RepairData);
        }

        void _helper_OnProgressChanged(RepairData data, RegistrationRepairHelper.Operation operation, int progress)
        {
            // Negative progress switches the bar to marquee. Any other value must lie within the
            // bar's Minimum and Maximum, or setting Value throws.
            if (progress < 0)
            {
                _progressBar.Style = ProgressBarStyle.Marquee;
            }
            else
            {
                _progressBar.Style = ProgressBarStyle.Blocks;
                _progressBar.Value = progress;
            }
        }

        void _helper_OnProgressDescriptionChanged(RepairData data, RegistrationRepairHelper.Operation operation, RegistrationRepairHelper.OperationStage stage)
        {
            // Only the three Repair stages have labels; the Prepare stages fall through and change
            // nothing.
            switch (stage)
            {
                case RegistrationRepairHelper.OperationStage.ActivatingNorvevel:
                    SetBoldLabel(_stage1ProgressLabel);
                    break;
                case RegistrationRepairHelper.OperationStage.DeactivatingOtherAppliances:
                    SetBoldLabel(_stage2ProgressLabel);
                    break;
                case RegistrationRepairHelper.OperationStage.DeactivatingUnknownAppliances:
                    SetBoldLabel(_stage3ProgressLabel);
                    break;
            }
        }

        private void SetBoldLabel(Label label)
        {
            foreach (var l in _stageLabels)
            {
                l.Font = l == label ? _boldFont : _normalFont;
            }
        }

        void _helper_OnError(RepairData data, RegistrationRepairHelper.Operation operation, RepairTask task, Exception error, out bool stop)
        {
            // The task, its vm and its moid may each be null, so each part of the description is
            // added only when present.
            var name = task != null && task.vm != null ? task.vm.Name : null;
            var moid = task != null ? task.moid : null;

            // For moid vm-12 with name web and task type ActivateSvm, the logged text is "Virtual
            // machine vm-12 (web)", a line break, "Operation: Repair, task: ActivateSvm", a line
            // break, then "Error".
            var operationDescription = String.Empty;
            if (moid != null)
                operationDescription += "Virtual machine " + moid;
            if (name != null)
                operationDescription += String.Format(" ({0})", name);
            if (!String.IsNullOrEmpty(operationDescription))
                operationDescription += "\r\n";

            operationDescription += "Operation: " + operation;
            if (task != null)
            {
                operationDescription += ", task: " + task.type;
            }
            else
            {
                operationDescription += ", task: null";
            }

            operationDescription += "\r\nError";

            Program.Log.WriteException(operationDescription, error);

            data.errors.Add(new RepairErrorInfo
            {
                task = task,
                error = error
            });

            // Always continue, so one failing task does not end the repair; every error is
            // collected in data.errors instead.
            stop = false;
        }

        void _helper_OnOperationFinished(RepairData data, RegistrationRepairHelper.Operation operation, Exception error)
        {
            FinishStep(error);
        }

        private void FinishStep(Exception error)
        {
            RaiseLongLoadEnded(); 
            
            // An operation-level error is stored without a task, which sets it apart from the
            // per-task entries.
            if (error != null)
            {
                CommunicationObject.RepairData.errors.Add(new RepairErrorInfo
                {
                    error = error
                });
            }

            // Completion is raised whether or not an error occurred.
            RaiseCompleteEvent();
        }
    }
}
