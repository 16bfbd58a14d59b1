/*
 * Key/value pair serialized by XmlSerializer as child elements named key and value.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    public sealed class ServiceAttribute
    {
        [XmlElement("key")]
        public string Key { get; set; }

        [XmlElement("value")]
        public string Value { get; set; }
    }
}
