/*
 * XML model listing the distributed virtual port group IDs bound to a service profile.
 */
using System.Xml.Serialization;


namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("serviceProfileBinding")]
    public sealed class ServiceProfileBinding
    {
        [XmlArray("distributedVirtualPortGroups")]
        [XmlArrayItem("string")]
        public string[] DvPortGroupMoIds { get; set; }
    }
}
