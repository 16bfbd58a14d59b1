/*
 * XML shape of serviceDeploymentSpec: deploymentScope lists "string" items from DeploymentScope,
 * and versionedSpecs lists versionedDeploymentSpec elements.
 */
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("serviceDeploymentSpec")]
    public sealed class ServiceDeploymentSpec
    {
        [XmlArray("deploymentScope")]
        [XmlArrayItem("string")]
        public DeploymentScope DeploymentScope { get; set; }

        [XmlArray("versionedSpecs")]
        [XmlArrayItem("versionedDeploymentSpec")]
        public VersionedDeploymentSpec[] VersionedSpecs { get; set; }
    }
}
