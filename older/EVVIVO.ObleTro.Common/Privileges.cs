namespace EVVIVO.ObleTro.Common
{
    /// <summary>
    /// Privilege identifiers checked before each installer action; every set includes the three
    /// basic system viewing rights.
    /// </summary>
    public static class Privileges
    {
        public static string[] ForSvm =
        {
            //to view svm machines
            "System.Anonymous",
            "System.Read",
            "System.View"
        };

        /// <summary>
        /// Installation needs the widest set, covering import, placement, licensing, task tracking
        /// and first power-on.
        /// </summary>
        public static string[] ForInstallation =
        {
            //to view and select resource pools/hosts/datastores
            "System.Anonymous",
            "System.Read",
            "System.View",

            //to upload licenses
            "Global.Licenses",
        
            //to import vapp
            "Datastore.AllocateSpace",

            "VApp.Import",

            "Network.Assign",

            //to move vm to cluster:
            "Host.Inventory.EditCluster",

            //to enable AutoStartManager: 
            "Host.Config.AutoStart",

            //to check installation and uninstallation tasks:
            "Task.Create", 
            "Global.CancelTask",

            //to add vm disk/order vm:
            "VirtualMachine.Config.AddNewDisk",
            "VirtualMachine.Interact.PowerOn",

            "VirtualMachine.Inventory.Create"
        };

        /// <summary>
        /// Reconfiguration only needs viewing rights.
        /// </summary>
        public static string[] ForReconfiguration =
        {
            //to view svm machines
            "System.Anonymous",
            "System.Read",
            "System.View"
        };

        /// <summary>
        /// Removal adds powering off and deleting machines, plus task rights to watch or cancel the
        /// removal.
        /// </summary>
        public static string[] ForRemoval =
        {
            //to view
            "System.Anonymous",
            "System.Read",
            "System.View",

            //to check task progess, cancel task
            "Task.Create",
            "Global.CancelTask",

            //to remove
            "VirtualMachine.Interact.PowerOff",
            "VirtualMachine.Inventory.Delete"
        };

        /// <summary>
        /// Repair only needs viewing rights.
        /// </summary>
        public static string[] ForRepair =
        {
            //to view svm machines
            "System.Anonymous",
            "System.Read",
            "System.View"
        };
    }
}
