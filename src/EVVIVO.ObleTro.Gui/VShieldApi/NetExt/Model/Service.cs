using System;
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    /// <summary>
    /// Represents ServiceVendor/VendorTemplate/Service node.
    /// </summary>
    [XmlRoot("service")]
    public sealed class Service
    {
        /// <summary>
        /// Gets or sets type of this service.
        /// </summary>
        [XmlElement("type")]
        public Type Type { get; set; }

        /// <summary>
        /// Gets or sets name of this service.
        /// </summary>
        [XmlElement("name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets type of this service.
        /// </summary>
        [XmlElement("objectTypeName")]
        public string ObjectType { get; set; }

        /// <summary>
        /// Gets or sets unique identifier of this object.
        /// </summary>
        [XmlElement("objectId")]
        public string ObjectId { get; set; }

        /// <summary>
        /// Elements missing from the XML leave these properties null.
        /// </summary>
        [XmlElement("category")]
        public string Category { get; set; }

        [XmlElement("serviceManager")]
        public ServiceManager ServiceManager { get; set; }

        /// <summary>
        /// Maps to
        /// &lt;serviceAttributes&gt;&lt;attribute&gt;…&lt;/attribute&gt;&lt;/serviceAttributes&gt;.
        /// If the wrapper element is absent, the array stays null, not empty.
        /// </summary>
        [XmlArray("serviceAttributes")]
        [XmlArrayItem("attribute")]
        public ServiceAttribute[] Attributes { get; set; }

        /// <summary>
        /// Maps to
        /// &lt;vendorTemplates&gt;&lt;vendorTemplate&gt;…&lt;/vendorTemplate&gt;&lt;/vendorTemplates&gt;,
        /// with the same null rule when it is absent.
        /// </summary>
        [XmlArray("vendorTemplates")]
        [XmlArrayItem("vendorTemplate")]
        public VendorTemplate[] VendorTemplates { get; set; }
    }
}
