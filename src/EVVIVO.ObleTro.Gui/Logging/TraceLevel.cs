/*
 * Log severities ordered from Error (0) to Debug (3), increasing with verbosity.
 */
using System.Diagnostics;

using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Gui.Logging
{
    public enum TraceLevel
    {
        Error = 0,
        Warning = 1,
        Information = 2,
        Debug = 3
    }
}
