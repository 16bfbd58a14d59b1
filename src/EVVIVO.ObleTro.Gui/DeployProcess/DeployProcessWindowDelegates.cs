/*
 * Delegate signatures for reporting when a host's processing starts, its progress text, and its
 * final cumulative stage result.
 */
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.Gui.DeployProcess
{
    internal delegate void HostProcessingStartedHandler(HostInfo host);

    internal delegate void HostProcessingCompletedEventHandler(HostInfo host, CumulativeStageResult result);

    internal delegate void HostProgressChangedEventHandler(HostInfo host, string progressDescription);
}
