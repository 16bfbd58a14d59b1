/*
 * Holds an id and a list of vendor attributes written as repeated attribute elements with no
 * wrapper.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    public sealed class VendorAttributes
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("attribute")]
        public VendorAttribute[] Attribute;
    }
}
