/*
 * Sorts the discovery results held in a RepairData into repair tasks on a BackgroundWorker thread.
 * Start runs the sorting off the calling thread. Progress and completion come back through the
 * ProgressHandler and ResultHandler delegates, which BackgroundWorker raises on the starting
 * thread's synchronization context. An exception thrown during the work arrives as the error
 * argument of ResultHandler. The tasks are appended to the lists already present in
 * analysisResult.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Threading;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    class DiscoveredDataAnalyzer
    {
        /// <summary>
        /// Shared with the caller: the worker reads discoveryResult and writes into analysisResult
        /// of this same object.
        /// </summary>
        private readonly RepairData _data;
        private BackgroundWorker _worker;

        public DiscoveredDataAnalyzer(RepairData data)
        {
            _data = data;

            _worker = new BackgroundWorker();
            _worker.WorkerReportsProgress = true;
            _worker.DoWork += _worker_DoWork;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _worker.ProgressChanged += _worker_ProgressChanged;
        }

        /// <summary>
        /// Both delegates are optional; each is checked for null before it is called.
        /// </summary>
        public Action<RepairData, int> ProgressHandler;
        public Action<RepairData, Exception> ResultHandler;

        public void Start()
        {
            _worker.RunWorkerAsync();
        }

        void _worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (ProgressHandler != null)
            {
                ProgressHandler(_data, e.ProgressPercentage);
            }
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (ResultHandler != null)
            {
                ResultHandler(_data, e.Error);
            }
        }

        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the worker thread's UI culture so that resource lookups made during the work
            // follow Program.Language.
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(Program.Language);

            var worker = sender as BackgroundWorker;

            var result = _data.analysisResult;
            // Each deployed entry and each activation is counted once, so an item that is in both
            // lists is counted twice. For example, 3 deployed and 2 activated give 5, and the
            // first processed item reports 20. When both lists are empty, neither loop runs, so
            // the division by zero is never reached.
            var itemsCount = _data.discoveryResult.deployedNorvevelSvms.Count + _data.discoveryResult.activatedSolutions.Count;
            var itemsProcessed = 0;
            foreach (var norvevel in _data.discoveryResult.deployedNorvevelSvms)
            {
                if (_data.discoveryResult.activatedSolutions.Contains(norvevel.Key))
                {
                    result.activatedNorvevelSvms.Add(new RepairTask(norvevel.Value, RepairTaskType.None));
                }
                else
                {
                    result.notActivatedNorvevelSvms.Add(new RepairTask(norvevel.Value, RepairTaskType.ActivateSvm));
                }

                ++itemsProcessed;
                worker.ReportProgress(100 * itemsProcessed / itemsCount);
            }

            VirtualMachine acVm;
            // Activations that match a deployed entry were already handled by the first loop. Here
            // only the rest are sorted, by whether their moid names a known virtual machine.
            foreach (var acMoid in _data.discoveryResult.activatedSolutions)
            {
                if (!_data.discoveryResult.deployedNorvevelSvms.ContainsKey(acMoid))
                {
                    if (_data.discoveryResult.virtualMachines.TryGetValue(acMoid, out acVm))
                    {
                        result.activatedOtherSolutions.Add(new RepairTask(acVm, RepairTaskType.DeactivateSvm));
                    }
                    else
                    {
                        result.unknownActivations.Add(new RepairTask(acMoid, RepairTaskType.DeactivateSvm));
                    }
                }

                ++itemsProcessed;
                worker.ReportProgress(100 * itemsProcessed / itemsCount);
            }
        }
    }
}
