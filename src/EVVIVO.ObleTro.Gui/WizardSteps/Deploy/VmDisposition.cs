/*
 * Pairs a host and a VM name with a set of datastore descriptions.
 */
using System.Collections.Generic;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Deploy
{
    public class VmDisposition
    {
        public string Host { get; set; }
        public string VmName { get; set; }
        public IEnumerable<EVVIVO.ObleTro.Common.DatastoreDescription> Datastores { get; set; }
    }
}
