using System.Xml.Serialization;
using System.Collections.Generic;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    /// <summary>
    /// Класс, соответствующий очень простенькой структуре ServiceProfiles
    /// </summary>
    [XmlRoot("serviceProfiles")]
    public sealed class ServiceProfiles
    {
        /// <summary>
        /// Each serviceProfile element directly under the root becomes one entry, with no wrapping
        /// list element.
        /// </summary>
        [XmlElement("serviceProfile")]
        public List<ServiceProfile> ProfileCollection { get; set; }
    }
}
