// Stand-in for the vSphere SDK proxy assembly (VimApi.dll), written from this program's callers:
// the enumerations. Members are the values the callers name, plus the states their own logic
// branches on (for example a disconnected host or a queued task) and the update kinds a
// property collector has to report.
namespace VimApi
{
    public enum TaskInfoState
    {
        queued,
        running,
        success,
        error,
    }

    public enum ObjectUpdateKind
    {
        modify,
        enter,
        leave,
    }

    public enum HostSystemConnectionState
    {
        connected,
        notResponding,
        disconnected,
    }

    public enum HostSystemPowerState
    {
        poweredOn,
        poweredOff,
        standBy,
        unknown,
    }

    public enum VirtualMachineConnectionState
    {
        connected,
        disconnected,
    }

    public enum VirtualMachinePowerState
    {
        poweredOff,
        poweredOn,
        suspended,
    }

    public enum AutoStartWaitHeartbeatSetting
    {
        yes,
        no,
        systemDefault,
    }

    public enum DrsBehavior
    {
        manual,
        partiallyAutomated,
        fullyAutomated,
    }

    /// <summary>Sent as text: ClusterDasVmSettings.restartPriority = value.ToString().</summary>
    public enum ClusterDasVmSettingsRestartPriority
    {
        disabled,
    }

    /// <summary>Sent as text: ClusterDasVmSettings.isolationResponse = value.ToString().</summary>
    public enum ClusterDasVmSettingsIsolationResponse
    {
        none,
    }

    public enum VirtualDeviceConfigSpecOperation
    {
        edit,
    }
}
