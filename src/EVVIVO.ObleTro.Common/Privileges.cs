/*
 * Static lists of vSphere privilege identifiers, one per operation. Every list starts with
 * System.Anonymous, System.Read and System.View, and ForSvm, ForReconfiguration, ForNetExtDeploy,
 * ForNetExtRemoval and ForSvmListView contain only those three. The fields are public,
 * non-readonly arrays shared by every caller, so any change to an element is seen program-wide.
 */
#pragma warning disable 1591

namespace EVVIVO.ObleTro.Common
{
   public static class Privileges
   {
      public static string[] ForSvm =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",
         };

      /// <summary>
      /// The base three plus 11 rights covering licenses, datastore space, vApp import, network
      /// assignment, cluster editing, autostart, tasks, disk addition, power-on and VM creation.
      /// </summary>
      public static string[] ForInstallation =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",

            "Global.Licenses",
            "Datastore.AllocateSpace",
            "VApp.Import",
            "Network.Assign",
            "Host.Inventory.EditCluster",
            "Host.Config.AutoStart",
            "Task.Create",
            "Global.CancelTask",
            "VirtualMachine.Config.AddNewDisk",
            "VirtualMachine.Interact.PowerOn",
            "VirtualMachine.Inventory.Create",
         };

      public static string[] ForReconfiguration =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",
         };


      /// <summary>
      /// A superset of ForInstallation that adds VirtualMachine.Interact.PowerOff,
      /// VirtualMachine.Inventory.Delete and VirtualMachine.Interact.DeviceConnection.
      /// </summary>
      public static string[] ForUpdate =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",

            "Global.Licenses",
            "Datastore.AllocateSpace",
            "VApp.Import",
            "Network.Assign",
            "Host.Inventory.EditCluster",
            "Host.Config.AutoStart",
            "Task.Create",
            "Global.CancelTask",
            "VirtualMachine.Config.AddNewDisk",
            "VirtualMachine.Interact.PowerOn",
            "VirtualMachine.Interact.PowerOff",
            "VirtualMachine.Inventory.Create",
            "VirtualMachine.Inventory.Delete",
            "VirtualMachine.Interact.DeviceConnection"
         };

      /// <summary>
      /// The base three plus task handling, VM power-off and VM deletion, with no datastore,
      /// network or import rights.
      /// </summary>
      public static string[] ForRemoval =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",

            "Task.Create",
            "Global.CancelTask",
            "VirtualMachine.Interact.PowerOff",
            "VirtualMachine.Inventory.Delete",
         };

      public static string[] ForNetExtDeploy =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",
         };

      public static string[] ForNetExtRemoval =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",
         };

      public static string[] ForSvmListView =
         {
            "System.Anonymous",
            "System.Read",
            "System.View",
         };
   }
}
