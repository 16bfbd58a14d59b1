/*
 * Carries a work item and the exception it failed with to event handlers. Both must be non-null,
 * and the properties can only be set inside the class.
 */
using System;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Threading
{
    public sealed class ItemProcessingFailedEventArgs : EventArgs
    {
        public ItemProcessingFailedEventArgs(object item, Exception exception)
        {
            Invariant.IsNotNull(item, "item");
            Invariant.IsNotNull(exception, "exception");

            Item = item;
            Exception = exception;
        }

        public object Item { get; private set; }

        public Exception Exception { get; private set; }
    }
}
