/*
 * One id, key and value entry read and written by XmlSerializer.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    public sealed class VendorAttribute
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("key")]
        public string Key { get; set; }

        [XmlElement("value")]
        public string Value { get; set; }
    }
}
