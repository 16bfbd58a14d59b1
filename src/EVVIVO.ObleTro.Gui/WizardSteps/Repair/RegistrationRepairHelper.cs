/*
 * Drives the two multi-stage operations of the repair wizard, Prepare and Repair, as chains of
 * asynchronous workers. Each Begin method raises progress and stage events, creates a worker over
 * the shared RepairData and hands it the matching End method as its completion callback. That End
 * method either starts the next stage or finishes the operation. Prepare runs VM list loading, SVM
 * discovery and analysis, stopping at the first error and passing it to OnOperationFinished.
 * Repair runs Norvevel activation, deactivation of other solutions and deactivation of unknown
 * activations, asking OnError after each failed task whether to stop. It always finishes with a
 * null error.
 */
using System;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    internal class RegistrationRepairHelper
    {
        public enum Operation
        {
            Prepare,
            Repair
        }

        /// <summary>
        /// Prepare uses LoadingVmList, DiscoveringActivatedAppliances and Analysis; Repair uses the
        /// other three stages.
        /// </summary>
        public enum OperationStage
        {
            LoadingVmList,
            DiscoveringActivatedAppliances,
            Analysis,
            ActivatingNorvevel,
            DeactivatingOtherAppliances,
            DeactivatingUnknownAppliances
        }

        public delegate void ProgressChangedHandler(RepairData data, Operation operation, int progress);
        public delegate void StageChangedHandler(RepairData data, Operation operation, OperationStage stage);
        public delegate void OperationFinishedHandler(RepairData data, Operation operation, Exception error);
        /// <summary>
        /// The handler must assign stopProcessing; its value is passed back to the repairer that
        /// reported the error.
        /// </summary>
        public delegate void ErrorHandler(RepairData data, Operation operation, RepairTask task, Exception error, out bool stopProcessing);

        public event ProgressChangedHandler OnProgressChanged;
        public event StageChangedHandler OnProgressDescriptionChanged;
        public event OperationFinishedHandler OnOperationFinished;
        public event ErrorHandler OnError;

        /// <summary>
        /// Used only when no OnError handler is attached. The constructor sets it to false, so
        /// failures do not stop the repair by default.
        /// </summary>
        public bool StopOnErrorByDefault { get; set; }

        public RegistrationRepairHelper()
        {
            StopOnErrorByDefault = false;
        }

        public void Prepare(RepairData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            // Returns at once; the results arrive through the events as the chained workers
            // complete.
            BeginLoadVm(data);
        }

        private void PerparationProgress(RepairData data, int progress)
        {
            RaiseProgressChanged(data, Operation.Prepare, progress);
        }

        private void BeginLoadVm(RepairData data)
        {
            // The loader is given no progress handler, so -1 signals indeterminate progress for
            // this stage.
            RaiseProgressChanged(data, Operation.Prepare, -1);
            RaiseStageChanged(data, Operation.Prepare, OperationStage.LoadingVmList);
            var loader = new VmListLoader(data) { ResultHandler = EndLoadVm };
            loader.Start();
        }

        private void EndLoadVm(RepairData data, Exception error)
        {
            if (error != null)
            {
                RaiseOperationCompleted(data, Operation.Prepare, error);
                return;
            }

            BeginDiscoverSolutions(data);
        }

        private void BeginDiscoverSolutions(RepairData data)
        {
            RaiseProgressChanged(data, Operation.Prepare, 0);
            RaiseStageChanged(data, Operation.Prepare, OperationStage.DiscoveringActivatedAppliances);
            var discover = new SingleThreadedSvmDiscoverer(data);
            // Logs the highest VM moid number in discoveryResult and the discoverer's scan limit
            // before the scan starts.
            Program.Log.WriteMessage("Maximum VmID discovered: " + data.discoveryResult.maxVmMoIdNumber, TraceLevel.Information);
            Program.Log.WriteMessage("Discovering SVM: up to vm-" + discover.MaxVmIdLimit, TraceLevel.Information);

            discover.ProgressHandler = PerparationProgress;
            discover.ResultHandler = EndDiscoverSolutions;
            discover.Start();
        }

        private void EndDiscoverSolutions(RepairData data, Exception error)
        {
            // An error ends Prepare here: the later stages do not run, and the error goes to
            // OnOperationFinished.
            if (error != null)
            {
                RaiseOperationCompleted(data, Operation.Prepare, error);
                return;
            }

            BeginAnalyseData(data);
        }

        private void BeginAnalyseData(RepairData data)
        {
            RaiseProgressChanged(data, Operation.Prepare, 0);
            RaiseStageChanged(data, Operation.Prepare, OperationStage.Analysis);

            var analyzer = new DiscoveredDataAnalyzer(data)
                {
                    ProgressHandler = PerparationProgress,
                    ResultHandler = EndAnalyzeData
                };

            analyzer.Start();
        }

        private void EndAnalyzeData(RepairData data, Exception error)
        {
            // Analysis is the last Prepare stage, so its error, which is null on success, finishes
            // the operation.
            RaiseOperationCompleted(data, Operation.Prepare, error);
        }

        public void Repair(RepairData data)
        {
            if (data == null)
            {
                throw new ArgumentNullException();
            }

            BeginFixNorvevelNotRegistered(data);
        }

        private void RepairProgressChanged(RepairData data, int progress)
        {
            RaiseProgressChanged(data, Operation.Repair, progress);
        }

        private void RepairErrorOccured(RepairData data, RepairTask task, Exception error, out bool stopProcessing)
        {
            RaiseErrorOccured(data, Operation.Repair, task, error, out stopProcessing);
        }

        private void BeginFixNorvevelNotRegistered(RepairData data)
        {
            RaiseProgressChanged(data, Operation.Repair, 0);
            RaiseStageChanged(data, Operation.Repair, OperationStage.ActivatingNorvevel);
            var repairer = new NotActivatedNorvevelRepairer(data)
            {
                resultHandler = EndFixNorvevelNotRegistered,
                progressHandler = RepairProgressChanged,
                errorHandler = RepairErrorOccured
            };
            
            repairer.Start();
        }

        private void EndFixNorvevelNotRegistered(RepairData data, bool stoppedDueErrors)
        {
            // Stopping ends Repair with a null error, because the individual task errors were
            // already passed through OnError.
            if (stoppedDueErrors)
            {
                RaiseOperationCompleted(data, Operation.Repair, null);

                return;
            }

            BeginDeactivateOthers(data);
        }

        private void BeginDeactivateOthers(RepairData data)
        {
            // Progress is reset to 0 at the start of each stage, so each stage fills the bar from
            // empty.
            RaiseProgressChanged(data, Operation.Repair, 0);
            RaiseStageChanged(data, Operation.Repair, OperationStage.DeactivatingOtherAppliances);
            var deactivator = new NotNorvevelSolutionsRepairer(data)
            {
                resultHandler = EndDeactivateOthers,
                progressHandler = RepairProgressChanged,
                errorHandler = RepairErrorOccured
            };

            deactivator.Start();
        }

        private void EndDeactivateOthers(RepairData data, bool stoppedDueErrors)
        {
            if (stoppedDueErrors)
            {
                RaiseOperationCompleted(data, Operation.Repair, null);

                return;
            }

            BeginDeactivateInvalidRegistrations(data);
        }

        private void BeginDeactivateInvalidRegistrations(RepairData data)
        {
            RaiseProgressChanged(data, Operation.Repair, 0);
            RaiseStageChanged(data, Operation.Repair, OperationStage.DeactivatingUnknownAppliances);
            var deactivator = new UnknownActivationsRepairer(data)
            {
                resultHandler = EndDeactivateInvalidRegistrations,
                progressHandler = RepairProgressChanged,
                errorHandler = RepairErrorOccured
            };

            deactivator.Start();
        }

        private void EndDeactivateInvalidRegistrations(RepairData data, bool stoppedDueErrors)
        {
            // The last stage finishes Repair whether or not it stopped early.
            RaiseOperationCompleted(data, Operation.Repair, null);
        }


        private void RaiseProgressChanged(RepairData data, Operation op, int progress)
        {
            if (OnProgressChanged != null)
            {
                OnProgressChanged(data, op, progress);
            }
        }

        private void RaiseStageChanged(RepairData data, Operation op, OperationStage stage)
        {
            if (OnProgressDescriptionChanged != null)
            {
                OnProgressDescriptionChanged(data, op, stage);
            }
        }

        /// <summary>
        /// stopProcessing is an out parameter, so both paths assign it; without a subscriber,
        /// StopOnErrorByDefault decides.
        /// </summary>
        private void RaiseErrorOccured(RepairData data, Operation operation, RepairTask task, Exception error, out bool stopProcessing)
        {
            if (OnError != null)
            {
                OnError(data, operation, task, error, out stopProcessing);
            }
            else
            {
                stopProcessing = StopOnErrorByDefault;
            }
        }

        private void RaiseOperationCompleted(RepairData data, Operation op, Exception error)
        {
            if (OnOperationFinished != null)
            {
                OnOperationFinished(data, op, error);
            }
        }
    }
}
