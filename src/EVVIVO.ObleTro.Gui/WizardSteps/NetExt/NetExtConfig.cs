/*
 * Holds the network extension wizard's state as before/after pairs: the OVF URL, the cluster sets
 * and the distributed port group sets. It also holds a flag and the exception raised while
 * executing the action.
 */
namespace EVVIVO.ObleTro.Gui.WizardSteps.NetExt
{
   using System;
   using System.Collections.Generic;
   using EVVIVO.ObleTro.Common.VSphere;

   public sealed class NetExtConfig
   {
      public string OvfUrlBefore { get; set; }

      public string OvfUrlAfter { get; set; }

      public bool updateVersionedDeploymentSpecs { get; set; }

      public HashSet<ManagedObjectInfo> ClustersBefore { get; set; }

      public HashSet<ManagedObjectInfo> ClustersAfter { get; set; }

      public HashSet<ManagedObjectInfo> DvPortGroupsBefore { get; set; }

      public HashSet<ManagedObjectInfo> DvPortGroupsAfter { get; set; }

      public Exception ActionExecutionError { get; set; }
   }
}
