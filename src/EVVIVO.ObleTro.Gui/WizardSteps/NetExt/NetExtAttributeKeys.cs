/*
 * Fixed key strings naming attributes for the security center address and port, language, cluster
 * ID and name, and timezone.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
    public static class NetExtAttributeKeys
    {
        public const string SecurityCenterIp = "scServer";
        public const string SecurityCenterPort = "scPort";
        public const string Language = "lang";
        public const string ClusterId = "clusterUUID";
        public const string ClusterName = "clusterName";
        public const string Timezone = "timezone";
    }
}
