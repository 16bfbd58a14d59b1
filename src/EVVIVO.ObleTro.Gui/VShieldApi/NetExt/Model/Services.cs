/*
 * XML model: a services root whose repeated service elements fill ServiceCollection.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("services")]
    public sealed class Services
    {
        [XmlElement("service")]
        public List<Service> ServiceCollection { get; set; }
    }
}
