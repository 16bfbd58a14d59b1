/*
 * Runs a collection of repair tasks against a vShield manager client on a BackgroundWorker,
 * processing only tasks whose enabled flag is set. Progress goes to progressHandler as a
 * percentage of Total. When a task throws, errorHandler decides whether to stop; if it does not, a
 * new worker resumes from the shared enumerator at the task after the failed one. resultHandler is
 * called once the tasks run out or processing is stopped.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    internal class RepairerBase
    {
        public delegate void ProgressHandler(RepairData data, int progress);

        /// <summary>
        /// The handler sets stopProcessing to true to end the run; leaving it false lets the
        /// remaining tasks continue.
        /// </summary>
        public delegate void ErrorHandler(RepairData data, RepairTask task, Exception error, out bool stopProcessing);

        public delegate void ResultHandler(RepairData data, bool stoppedDueErrors);

        private readonly RepairData _data;
        private readonly VShieldApi.VShieldManagerClient _vshield;
        /// <summary>
        /// Shared by every worker started for this instance; MoveNext has already moved past a
        /// failed task, so a resumed worker starts with the next one.
        /// </summary>
        private readonly IEnumerator<RepairTask> _enumerator;
        private BackgroundWorker _worker;
        /// <summary>
        /// Carries the failing task across the worker boundary so the completion handler can report
        /// which task threw.
        /// </summary>
        private class TaskProcessException : Exception
        {
            public RepairTask Task { get; private set; }

            public TaskProcessException(string msg, Exception error, RepairTask task)
                : base(msg, error)
            {
                Task = task;
            }
        }

        public ProgressHandler progressHandler;
        public ErrorHandler errorHandler;
        public ResultHandler resultHandler;

        public int Total { get; private set; }
        /// <summary>
        /// Counts tasks attempted, failed ones included, since it is incremented before ProcessTask
        /// runs.
        /// </summary>
        public int Completed { get; private set; }

        /// <summary>
        /// Only enabled tasks are enumerated and counted in Total.
        /// </summary>
        public RepairerBase(RepairData data, ICollection<RepairTask> tasks)
        {
            _data = data;
            _vshield = _data.commObject.VShieldManager.Client.Clone();

            // The Where filter is lazy, so enabled flags are read as the enumerator advances,
            // while Total is fixed from the flags at construction.
            _enumerator = tasks.Where(t => t.enabled).GetEnumerator();
            Total = tasks.Count(t => t.enabled);
            Completed = 0;
        }

        public void Start()
        {
            // A second call to Start throws, since _worker is set once processing begins.
            if (_worker != null)
            {
                throw new InvalidOperationException();
            }

            ContinueProcessing();
        }

        protected virtual void ProcessTask(RepairData data, VShieldApi.VShieldManagerClient vshield,
            RepairTask task)
        {
            switch (task.type)
            {
                case RepairTaskType.DeactivateSvm:
                    vshield.DeactivateSvm(task.moid);
                    break;

                case RepairTaskType.ActivateSvm:
                    vshield.ActivateSvm(task.moid);
                    break;

                default:
                    // An unknown type fails like any other task and reaches errorHandler wrapped
                    // in TaskProcessException.
                    throw new ApplicationException("Unexpected RepaiTaskType: " + task.type);
            }
        }

        private void ContinueProcessing()
        {
            BackgroundWorker bw = new BackgroundWorker();
            bw.WorkerReportsProgress = true;
            bw.DoWork += bw_DoWork;
            bw.ProgressChanged += bw_ProgressChanged;
            bw.RunWorkerCompleted += bw_RunWorkerCompleted;

            _worker = bw;
            // The caller's UI culture is passed to the worker so that text produced on that thread
            // uses the same language.
            _worker.RunWorkerAsync(Thread.CurrentThread.CurrentUICulture);
        }

        private void bw_DoWork(object sender, DoWorkEventArgs e)
        {
            Thread.CurrentThread.CurrentUICulture = (CultureInfo)e.Argument;

            BackgroundWorker worker = (BackgroundWorker)sender;

            RepairTask task;
            while (_enumerator.MoveNext())
            {
                task = _enumerator.Current;
                try
                {
                    ++Completed;
                    ProcessTask(_data, _vshield, task);
                }
                catch (Exception ex)
                {
                    throw new TaskProcessException(ex.Message, ex, task);
                }
                // Integer percentage: with 3 tasks the reports are 33, 66 and 100. With no enabled
                // tasks the loop never runs, so a Total of zero is never divided by.
                worker.ReportProgress((100 * Completed) / Total);
            }
        }

        private void bw_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (progressHandler != null)
            {
                progressHandler(_data, e.ProgressPercentage);
            }
        }

        private void bw_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            bool stopped = false;
            Exception error = e.Error;
            RepairTask task = null;

            if ((error != null) && (error is TaskProcessException))
            {
                TaskProcessException tpe = error as TaskProcessException;

                error = tpe.InnerException;
                task = tpe.Task;
            }

            if ((error != null) && (errorHandler != null))
            {
                errorHandler(_data, task, error, out stopped);
            }

            // With no errorHandler, stopped stays false after an error, so the run always moves on
            // to the next task.
            if ((error != null) && (!stopped))
            {
                ContinueProcessing();
            }
            else if (resultHandler != null)
            {
                resultHandler(_data, stopped);
            }
        }
    }
}
