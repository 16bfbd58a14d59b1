/*
 * Runs a wizard action (deploy, uninstall, reconfigure or update) across hosts in parallel and
 * shows each host's progress as a grid row. On Load the control adds one row per host, counts the
 * rows, creates the machine manager, blocks navigation, resets the error and warning counters and
 * hands the hosts to a WorkParallelizer. For each host, the parallelizer's callback sets the
 * thread's UI culture and calls WizardActionPerformer.Perform. The performer's started, progress
 * and completed events then update that host's row. When the last host completes, the long-load
 * state ends and navigation is turned back on, and rows that finished with warnings or errors link
 * to the log.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Gui.Controls;
using EVVIVO.ObleTro.Gui.DeployProcess;
using EVVIVO.ObleTro.Gui.DeployProcess.Threading;
using EVVIVO.ObleTro.Gui.Logging;
using EVVIVO.ObleTro.MachineConfiguration;
using Resources = EVVIVO.ObleTro.Gui.Properties.Resources;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy.DeployStep
{
    public partial class DeployProcessControl : WizardStepControl
    {
        /// <summary>
        /// Carries out the action for one host and raises the three events that update the grid
        /// rows.
        /// </summary>
        private readonly WizardActionPerformer _wizardActionPerformer;
        private readonly WorkParallelizer _workParallelizer;
        /// <summary>
        /// Counts hosts not yet completed: it goes up once per row in Load and down once per
        /// completion, so with 3 hosts it is 3 and reaches 0 after the third completion.
        /// </summary>
        private int _workItemsCount;


        public DeployProcessControl(StepsCommunicationObject communication, WizardStepControl previousStep)
            : base(communication, previousStep)
        {
            InitializeComponent();

            // Whatever SynchronizationContext is current when the constructor runs is captured
            // here and also passed to the parallelizer. The event handlers touch grid controls, so
            // the thread that builds this control matters.
            _wizardActionPerformer = new WizardActionPerformer(
                CommunicationObject, SynchronizationContext.Current);

            _wizardActionPerformer.HostProcessingStarted += OnHostProcessingStarted;
            _wizardActionPerformer.HostProcessingCompleted += OnHostProcessingCompleted;
            _wizardActionPerformer.HostProgressChanged += OnHostProgressChanged;

            // Each work item is a HostInfo element of the array passed to Process, and the number
            // of concurrent items comes from CommunicationObject.DegreeOfParallelism.
            _workParallelizer = new WorkParallelizer(
                delegate(object arg)
                    {
                        var host = (HostInfo) arg;
                        ProcessHost(host);
                    },
                CommunicationObject.DegreeOfParallelism,
                SynchronizationContext.Current);

            NextStep = new DeployResultControl(communication);
        }

        public override string Instructions
        {
            get
            {
                // Any action outside these four throws NotImplementedException.
                switch (CommunicationObject.Action)
                {
                    case WizardAction.Deploy:
                        return Resources.DeployProcess;

                    case WizardAction.Uninstall:
                        return Resources.RemoveProcess;

                    case WizardAction.Reconfigure:
                        return Resources.ReconfigureProcess;

                    case WizardAction.Update:
                        return Resources.UpdateProcess;

                    default:
                        throw new NotImplementedException("Not implemented wizard action");
                }
            }
        }


        private void DeployProcessControlLoad(object sender, EventArgs e)
        {
            _stateGrid.Rows.Clear();

            HostInfo[] hostGroups = GetHostGroups();
            foreach (HostInfo host in hostGroups)
            {
                // The HostInfo object itself goes into the host cell. FindRowIndexByHost later
                // finds rows by reference, so the same instances must be passed to the
                // parallelizer.
                _stateGrid.Rows.Add(host, Resources.WaitingStage);

                ++_workItemsCount;
            }

            CommunicationObject.MachineManager = new VmTasks(
                    CommunicationObject.VCenter.Service,
                    CommunicationObject.VCenter.ServiceContent);

            // Navigation stays blocked with all flags false until OnHostProcessingCompleted sees
            // the last host finish.
            RaiseLongLoadStarted();
            RaiseNavigationEvent(false, false, false);

            // Both counters start at zero because HandleLastStageResult adds one per host that
            // ends with warnings or errors.
            CommunicationObject.ActionErrors = 0;
            CommunicationObject.ActionWarnings = 0;

            Program.Log.WriteMessage(
                    "Wizard action selected:" + CommunicationObject.Action,
                    TraceLevel.Debug);

            // The same array that filled the grid is processed, which keeps the reference matching
            // in FindRowIndexByHost working.
            _workParallelizer.Process(hostGroups);
        }

        private HostInfo[] GetHostGroups()
        {
            // For Deploy, hosts come from the DeployParameters values. For the other three
            // actions, a new HostInfo is built for each MachineChanges entry from its key, an
            // empty string and its host. Any other action throws.
            switch (CommunicationObject.Action)
            {
                case WizardAction.Deploy:
                    return CommunicationObject.DeployParameters
                            .Select(kv => kv.Value.Host)
                            .ToArray();

                case WizardAction.Update:
                case WizardAction.Uninstall:
                case WizardAction.Reconfigure:
                    return CommunicationObject.MachineChanges
                            .Select(kv => new HostInfo(kv.Key, string.Empty, kv.Value.Host))
                            .ToArray();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ProcessHost(HostInfo host)
        {
            // This sets the worker thread's UI culture to Program.Language, so resource text
            // produced while the action runs uses the selected language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);
            _wizardActionPerformer.Perform(host);
        }

        private void OnHostProcessingStarted(HostInfo host)
        {
            int rowIndex = FindRowIndexByHost(host);
            string hostName = host.Name;

            Program.Log.WriteMessage("Started processing host " + hostName, TraceLevel.Debug);

            // The start time is written in the long time format of the thread's current culture.
            _stateGrid[_startTimeColumn.Index, rowIndex].Value = DateTime.Now.ToLongTimeString();

            var targetCell = (DataGridViewLoaderTextCell) _stateGrid[_statusColumn.Index, rowIndex];
            targetCell.ShowLoader();
        }

        private int FindRowIndexByHost(HostInfo host)
        {
            // Cell values are typed as object, so == is a reference comparison. Single throws if
            // no row, or more than one row, holds this instance.
            DataGridViewRow hostRow = _stateGrid.Rows.Cast<DataGridViewRow>().Single(
                    r => r.Cells[_hostColumn.Name].Value == host);

            return _stateGrid.Rows.IndexOf(hostRow);
        }

        private HostInfo FindHostByRowIndex(int index)
        {
            DataGridViewRow row = _stateGrid.Rows[index];

            return (HostInfo) row.Cells[_hostColumn.Name].Value;
        }

        private void OnHostProgressChanged(HostInfo host, string progressDescription)
        {
            int rowIndex = FindRowIndexByHost(host);
            SetStateCellValue(progressDescription, rowIndex);
        }

        private void OnHostProcessingCompleted(HostInfo host, CumulativeStageResult stageResult)
        {
            int rowIndex = FindRowIndexByHost(host);
            HandleLastStageResult(stageResult, rowIndex);

            // A completion that arrives while the count is already zero breaks the invariant,
            // because a host cannot complete more times than rows were added.
            Invariant.IsTrue((_workItemsCount > 0), "unexpected value of _workItemsCount");
            if (--_workItemsCount == 0)
            {
                RaiseLongLoadEnded();
                RaiseNavigationEvent(false, true, true);

                // The cursor is reset only when the last host finishes.
                _stateGrid.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Errors take precedence over warnings, and warnings over success.
        /// </summary>
        private enum DeploymentResult
        {
            Success,
            Warnings,
            Errors
        }

        private void HandleLastStageResult(CumulativeStageResult cumulativeStageResult, int hostIndex)
        {
            DataGridViewCell completeTimeCell = _stateGrid[_completeTimeColumn.Index, hostIndex];
            completeTimeCell.Value = DateTime.Now.ToLongTimeString();

            // If a result reports both errors and warnings, the first branch wins and the outcome
            // is Errors.
            var deploymentResult = DeploymentResult.Success;
            if (cumulativeStageResult.ErrorsOccured)
            {
                deploymentResult = DeploymentResult.Errors;
            }
            else if (cumulativeStageResult.WarningsOccured)
            {
                deploymentResult = DeploymentResult.Warnings;
            }

            SetCompletedStateValue(deploymentResult, hostIndex);

            // The host is read back from the row so the log line can name it, using the host's
            // string form.
            HostInfo host = FindHostByRowIndex(hostIndex);
            switch (deploymentResult)
            {
                case DeploymentResult.Success:
                    Program.Log.WriteMessage("Host processing successfully ended.", TraceLevel.Debug);
                    break;

                case DeploymentResult.Warnings:
                {
                    CommunicationObject.ActionWarnings++;

                    string cumulativeWarningInfo = string.Format(
                            "[Host: {0}] {1}",
                            host,
                            cumulativeStageResult.GetCumulativeWarningInfo());

                    Program.Log.WriteMessage(cumulativeWarningInfo, TraceLevel.Warning);
                    Program.Log.WriteMessage("Host processing ended with warnings.", TraceLevel.Debug);
                    break;
                }

                case DeploymentResult.Errors:
                {
                    CommunicationObject.ActionErrors++;

                    string cumulativeErrorInfo = string.Format(
                            "[Host: {0}] {1}",
                            host,
                            cumulativeStageResult.GetCumulativeErrorInfo());

                    Program.Log.WriteMessage(cumulativeErrorInfo, TraceLevel.Error);
                    Program.Log.WriteMessage("Host processing ended in error.", TraceLevel.Debug);
                    break;
                }

                // Only logs, since the three cases above cover every member of the enum.
                default:
                    Program.Log.WriteMessage(
                            "Host processing ended with unknown deployment result: " + deploymentResult,
                            TraceLevel.Error);
                    break;
            }
        }

        private void SetStateCellValue(string description, int hostIndex)
        {
            DataGridViewCell targetCell = _stateGrid[_statusColumn.Index, hostIndex];
            targetCell.Value = description;
        }

        private void SetCompletedStateValue(DeploymentResult result, int hostIndex)
        {
            // hide loader animation
            var targetCell = (DataGridViewLoaderTextCell) _stateGrid[_statusColumn.Index, hostIndex];
            // The loader is hidden before the text is written or the cell is replaced.
            targetCell.HideLoader();

            switch (result)
            {
                case DeploymentResult.Success:
                    SetStateCellValue(Resources.DeployDone, hostIndex);
                    return;

                case DeploymentResult.Warnings:
                    SetErrorCellValue(Resources.DeployWarning, Color.Blue, hostIndex);
                    return;

                // This branch handles Errors, and any other value, with red error text.
                default:
                    SetErrorCellValue(Resources.DeployError, Color.Red, hostIndex);
                    return;
            }
        }

        private void SetErrorCellValue(string text, Color color, int hostIndex)
        {
            // All three link colors are set to the same value, so the text keeps its color whether
            // it is unvisited, visited or active.
            var errorCell = new DataGridViewLinkCell
                                {
                                        Value = text,
                                        LinkColor = color,
                                        VisitedLinkColor = color,
                                        ActiveLinkColor = color,
                                };

            // Swapping in a link cell changes the cell's type, and OnCellContentClicked uses that
            // type to decide whether to open the log.
            _stateGrid[_statusColumn.Index, hostIndex] = errorCell;
        }

        private void OnCellContentClicked(object sender, DataGridViewCellEventArgs e)
        {
            // Clicks on column or row headers arrive with a negative index, and those are ignored.
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }

            // Only status cells replaced by SetErrorCellValue are link cells, so only warning or
            // error rows open the log.
            if (_stateGrid[e.ColumnIndex, e.RowIndex] is DataGridViewLinkCell)
            {
                Program.Log.OpenWithDefaultTextEditor();
            }
        }

        private void OnRowStateChanged(object sender, DataGridViewRowStateChangedEventArgs e)
        {
            // Every row state change clears the row's selection, so no row stays highlighted even
            // though FullRowSelect is set.
            e.Row.Selected = false;
        }
    }
}
