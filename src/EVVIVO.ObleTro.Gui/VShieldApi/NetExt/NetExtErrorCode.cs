/*
 * Named error codes; 1802 signals an unsupported version in a versioned deployment spec.
 */
namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    public enum NetExtErrorCode
    {
        SpecifiedVersionInVersionedDeploymentSpecIsNotSupported = 1802,
    }
}
