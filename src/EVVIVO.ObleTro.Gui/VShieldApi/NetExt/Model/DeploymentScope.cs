/*
 * A string set serialized under the XML root "set"; as a HashSet, duplicate entries collapse into
 * one.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace EVVIVO.ObleTro.Gui.VShieldApi.NetExt.Model
{
    [XmlRoot("set")]
    public sealed class DeploymentScope : HashSet<string>
    {
        public DeploymentScope()
        {
        }

        public DeploymentScope(IEnumerable<string> items)
            : base(items)
        {
        }
    }
}
