/*
 * Runs a callback over an array of items on thread-pool threads, with at most workerThreadCount
 * calls running at once. Process queues a dispatcher that walks the items and takes a semaphore
 * slot before queuing each one. Every worker gives its slot back when it finishes, whether it
 * succeeded or failed. Exceptions from the callback are raised as the ExceptionThrown event on the
 * given synchronization context. Process returns before any item runs.
 */
using System;
using System.Threading;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Threading
{
    /// <summary>
    /// Класс распараллеливания работ
    /// </summary>
    public sealed class WorkParallelizer : IDisposable
    {
        private readonly DoWorkCallback _doWork;
        private readonly Semaphore _semaphore;
        private readonly SynchronizationContext _syncContext;
        
        /// <summary>
        /// Starts as an empty handler so it can be invoked without a null check. Removing every
        /// subscriber with Delegate.Remove leaves this no-op in place.
        /// </summary>
        private ItemProcessingFailedEventHandler _synchroizedExceptionThrowEvent = (o, e) => {};

        #region Public members

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="doWork">
        /// Работа, которая бедет отдана потоку
        /// </param>
        /// <param name="workerThreadCount">
        /// максимальное число потоков
        /// </param>
        /// <param name="syncContext">
        /// Контекст, который будет использован при вызове
        /// </param>
        public WorkParallelizer(DoWorkCallback doWork, int workerThreadCount, SynchronizationContext syncContext)
        {
            Invariant.IsNotNull(doWork, "doWork");
            Invariant.IsTrue(workerThreadCount > 0, "invalid worker thread count");
            Invariant.IsNotNull(syncContext, "syncContext");

            _doWork = doWork;
            // The initial and maximum counts both equal workerThreadCount, so that many items can
            // run before the dispatcher blocks.
            _semaphore = new Semaphore(workerThreadCount, workerThreadCount);
            _syncContext = syncContext;
        }

        /// <summary>
        /// Запуск распаралелливания работ
        /// </summary>
        /// <param name="items">
        /// набор работ, которые будут отданы потокам
        /// </param>
        public void Process<T>(T[] items)
        {
            ThreadPool.QueueUserWorkItem(ProcessImpl, items);
        }

        /// <summary>
        /// Метод, освобождающий занятые ресурсы
        /// </summary>
        public void Dispose()
        {
            _semaphore.Close();
        }

        public event ItemProcessingFailedEventHandler ExceptionThrown
        {
            add
            {
                var oldEventDelegate = _synchroizedExceptionThrowEvent;
                ItemProcessingFailedEventHandler observedEventDelegate;

                // Lock-free subscribe: combine the new handler with the observed delegate and
                // publish the result only if the field still holds that delegate. If another
                // thread swapped it meanwhile, CompareExchange returns the newer value and the
                // loop retries with it.
                do
                {
                    observedEventDelegate = oldEventDelegate;
                    var newEventDelegate = (ItemProcessingFailedEventHandler)Delegate.Combine(observedEventDelegate, value);
                    oldEventDelegate = Interlocked.CompareExchange(ref _synchroizedExceptionThrowEvent, newEventDelegate, observedEventDelegate);
                }
                while (oldEventDelegate != observedEventDelegate);
            }
            remove
            {
                var oldEventDelegate = _synchroizedExceptionThrowEvent;
                ItemProcessingFailedEventHandler observedEventDelegate;

                // Same retry loop as add, using Delegate.Remove instead.
                do
                {
                    observedEventDelegate = oldEventDelegate;
                    var newEventDelegate = (ItemProcessingFailedEventHandler)Delegate.Remove(observedEventDelegate, value);
                    oldEventDelegate = Interlocked.CompareExchange(ref _synchroizedExceptionThrowEvent, newEventDelegate, observedEventDelegate);
                }
                while (oldEventDelegate != observedEventDelegate);
            }
        }
        #endregion

        #region Helper methods
        /// <summary>
        /// Метод распаралеливания работ
        /// </summary>
        /// <param name="arg">
        /// массив, содержащий входные парамметры
        /// </param>
        void ProcessImpl(object arg)
        {
            var items = (object[])arg;

            foreach (var item in items)
            {
                // Blocks this dispatcher thread while all slots are taken. For example, with 2
                // threads and 5 items, items 1 and 2 are queued at once and item 3 waits until one
                // of them releases its slot.
                _semaphore.WaitOne();
                ThreadPool.QueueUserWorkItem(Worker, item);
            }
        }

        void Worker(object item)
        {
            try
            {
                _doWork(item);
            }
            catch (Exception ex)
            {
                // Send runs the handlers synchronously on the context's thread, so this worker
                // keeps its slot until they return.
                _syncContext.Send(_ => _synchroizedExceptionThrowEvent(this, new ItemProcessingFailedEventArgs(item, ex)), null);
            }
            finally
            {
                 _semaphore.Release();
            }
        }
        #endregion
    }
}
