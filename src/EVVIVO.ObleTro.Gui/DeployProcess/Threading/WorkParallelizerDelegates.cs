/*
 * Signatures for a work callback taking an untyped context, and for events that report an item's
 * processing failure.
 */
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.DeployProcess.Threading
{
    public delegate void DoWorkCallback(object context);

    public delegate void ItemProcessingFailedEventHandler(object sender, ItemProcessingFailedEventArgs args);
}
