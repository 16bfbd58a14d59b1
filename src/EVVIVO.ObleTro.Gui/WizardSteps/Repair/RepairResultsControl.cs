/*
 * Final repair wizard step, listing repair failures. Each time the control gets a parent, the grid
 * is rebuilt from the shared repair data. Errors fill one row each and show the grid and the log
 * link; an empty list shows only the success header.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using EVVIVO.ObleTro.Gui.Properties;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    public partial class RepairResultsControl : WizardStepControl
    {
        public RepairResultsControl(StepsCommunicationObject comm, WizardStepControl prev)
            : base(comm, prev)
        {
            InitializeComponent();
        }

        public override string Instructions
        {
            get { return Properties.Resources.Repair_ResultsStep; }
        }

        public override bool IsLastStep
        {
            get { return true; }
        }

        private void RepairResultsControl_ParentChanged(object sender, EventArgs e)
        {
            // Removing the control from its parent also raises ParentChanged; with no parent there
            // is nothing to show.
            if (Parent == null) return;

            ShowResults();
        }

        private void ShowResults()
        {
            List<RepairErrorInfo> errors = CommunicationObject.RepairData.errors;

            // Clearing first keeps rows from piling up when the control is shown again.
            _errorsGrid.Rows.Clear();

            if (errors.Count > 0)
            {
                _headerLabel.Text = Properties.Resources.Repair_CompletedWithErrors;

                foreach (RepairErrorInfo info in errors)
                {
                    _errorsGrid.Rows.Add();
                    // Rows.Add() appends an empty row at the end, so the new row is at the last
                    // index.
                    DataGridViewRow row = _errorsGrid.Rows[_errorsGrid.Rows.Count-1];

                    // Without a task, moid and name stay blank; a task without a VM leaves only
                    // the name blank; the error cell is set for each row.
                    if (info.task != null)
                    {
                        row.Cells["moid"].Value = info.task.moid;
                        if (info.task.vm != null)
                            row.Cells["name"].Value = info.task.vm.Name;
                    }

                    row.Cells["error"].Value = ExceptionLocalizer.Localize(info.error);
                }

                _errorsGrid.Visible = true;
                _showLogLabel.Visible = true;
            }
            else
            {
                _headerLabel.Text = Properties.Resources.Repair_CompletedSuccessfully;
                _errorsGrid.Visible = false;
                _showLogLabel.Visible = false;
            }
        }

        private void _showLogLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Starts the log file itself, leaving the viewer to the file's shell association, or
            // plain Notepad when no log path is set; disposing the Process object frees only its
            // handle, and the viewer keeps running.
            string viewer = string.IsNullOrEmpty(Program.Log.LogFile) ? "notepad.exe" : Program.Log.LogFile;
            var startInfo = new System.Diagnostics.ProcessStartInfo(viewer);
            using (var openViewer = new System.Diagnostics.Process { StartInfo = startInfo })
            {
                openViewer.Start();
            }
        }
    }
}
