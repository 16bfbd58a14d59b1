/*
 * XML model of a vendorTemplate element holding an id, a name, a description, the vendor's own id
 * and nested vendor attributes.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("vendorTemplate")]
    public sealed class VendorTemplate
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("name")]
        public string Name { get; set; }

        [XmlElement("description")]
        public string Description { get; set; }

        [XmlElement("idFromVendor")]
        public string IdFromVendor { get; set; }

        [XmlElement("vendorAttributes")]
        public VendorAttributes VendorAttributes { get; set; }
    }
}
