/*
 * Registration states: not registered, registered, or corrupted.
 */
namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt
{
    public enum ConfigurationState
    {
        NotRegistered,
        Registered,
        Corrupted
    }
}
