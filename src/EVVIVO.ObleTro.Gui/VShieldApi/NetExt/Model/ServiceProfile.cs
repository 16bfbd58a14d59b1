/*
 * XML-serializable service profile rooted at a serviceProfile element, with name, description,
 * objectId and type, plus nested service and serviceProfileBinding elements mapped to their own
 * model classes.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("serviceProfile")]
    public sealed class ServiceProfile
    {
        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("objectId")]
        public string ObjectId { get; set; }

        [XmlElement("type")]
        public Type Type { get; set; }

        [XmlElement("service")]
        public Service Service { get; set; }

        [XmlElement("serviceProfileBinding")]
        public ServiceProfileBinding Binding { get; set; }
    }
}
