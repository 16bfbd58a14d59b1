/*
 * Maps a serviceManagers XML element to the list of its serviceManager child elements for
 * XmlSerializer.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("serviceManagers")]
    public sealed class ServiceManagers
    {
        [XmlElement("serviceManager")]
        public List<ServiceManager> ServiceManagerCollection { get; set; }
    }
}
