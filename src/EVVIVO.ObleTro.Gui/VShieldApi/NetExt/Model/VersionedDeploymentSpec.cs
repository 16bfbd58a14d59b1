/*
 * XML-serializable deployment spec rooted at versionedDeploymentSpec; every field, including
 * vmciEnabled, stays a raw string, so callers parse or validate values themselves.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("versionedDeploymentSpec")]
    public sealed class VersionedDeploymentSpec
    {
        [XmlElement("id")]
        public string Id { get; set; }

        [XmlElement("revision")]
        public string Revision { get; set; }

        [XmlElement("hostVersion")]
        public string HostVersion { get; set; }

        [XmlElement("vmciEnabled")]
        public string VmciEnabled { get; set; }

        [XmlElement("ovfUrl")]
        public string OvfUrl { get; set; }
    }
}
