using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    /// <summary>
    /// Класс, соответствующий очень простенькой структуре Type
    /// </summary>
    public sealed class Type
    {
        /// <summary>
        /// The value travels as a typeName child element.
        /// </summary>
        [XmlElement("typeName")]
        public string TypeName { get; set; }
    }
}
