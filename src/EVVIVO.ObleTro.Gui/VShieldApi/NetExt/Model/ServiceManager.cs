/*
 * XML model of a serviceManager element; XmlSerializer maps each property to the child element
 * named in its attribute.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("serviceManager")]
    public sealed class ServiceManager
    {
        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        /// <summary>
        /// The element name objectTypeName differs from the property name.
        /// </summary>
        [XmlElement("objectTypeName")]
        public string ObjectType { get; set; }

        [XmlElement("objectId")]
        public string ObjectId { get; set; }

        [XmlElement("type")]
        public Type Type { get; set; }
        
        [XmlElement("revision")]
        public string Revision { get; set; }

        /// <summary>
        /// The password and its confirmation are written as ordinary child elements.
        /// </summary>
        [XmlElement("password")]
        public string Password { get; set; }

        [XmlElement("verifyPassword")]
        public string VerifyPassword { get; set; }

        [XmlElement("restUrl")]
        public string RestUrl { get; set; }
    }
}
