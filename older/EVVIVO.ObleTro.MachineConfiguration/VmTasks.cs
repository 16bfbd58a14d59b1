using System.Collections.Generic;
using EVVIVO.ObleTro.Common;
using VimApi;

namespace EVVIVO.ObleTro.MachineConfiguration
{
    /// <summary>
    /// Incapsulates virtual machine vSphere tasks.
    /// </summary>
    public class VmTasks
    {
        // VimService to execute SOAP requests.     
        private readonly VimService _service;

        // ServiceContent for identification service.
        private readonly ServiceContent _serviceContent;

        /// <summary>
        /// Initializes an instance of VmTasks.
        /// </summary>
        /// <param name="service">VimService to execute SOAP requests.</param>
        /// <param name="serviceContent">ServiceContent for identification service.</param>
        public VmTasks(VimService service, ServiceContent serviceContent)
        {
            _service = service;
            _serviceContent = serviceContent;
        }

        /// <summary>
        /// Starts machine power on async task.
        /// </summary>
        /// <param name="machine">Virtual machine moref.</param>
        /// <returns>Power on task moref.</returns>
        public ManagedObjectReference StartPowerOn(ManagedObjectReference machine)
        {
            // A null host leaves the machine on the host it is currently registered on.
            return _service.PowerOnVM_Task(machine, null);
        }

        /// <summary>
        /// Starts machine power off async task.
        /// </summary>
        /// <param name="machine">Virtual machine moref.</param>
        /// <returns>Power off task moref.</returns>
        public ManagedObjectReference StartPowerOff(ManagedObjectReference machine)
        {
            return _service.PowerOffVM_Task(machine);
        }

        /// <summary>
        /// Starts machine destruction async task.
        /// </summary>
        /// <param name="machine">Virtual machine moref.</param>
        /// <returns>Machine destruction task moref.</returns>
        public ManagedObjectReference StartDestroy(ManagedObjectReference machine)
        {
            return _service.Destroy_Task(machine);
        }

        /// <summary>
        /// Start DRS disabling async task.
        /// </summary>
        /// <param name="machine">Virtual machine moref.</param>
        /// <param name="host">Host node moref.</param>
        /// <returns>DRS disable task moref.</returns>
        public ManagedObjectReference StartDrsDisabling(ManagedObjectReference machine, ManagedObjectReference host)
        {
            // This is a per-machine DRS override: DRS is disabled and set to manual for this
            // machine only, keyed by its moref.
            var drsVmConfig = new ClusterConfigSpecEx
                              {
                                  drsVmConfigSpec = new[]
                                                    {
                                                        new ClusterDrsVmConfigSpec
                                                        {
                                                            info = new ClusterDrsVmConfigInfo
                                                                   {
                                                                       enabled = false,
                                                                       behavior = DrsBehavior.manual,
                                                                       key = machine
                                                                   }
                                                        }
                                                    }
                              };

            // The override is applied to the compute resource that owns the given host.
            var computeResource = new HostObjectProperties(host, _service, _serviceContent).GetComputerResource();

            // With modify set to true, the spec is merged into the existing cluster configuration,
            // so other machines' overrides and cluster settings are kept.
            return _service.ReconfigureComputeResource_Task(computeResource, drsVmConfig, true);
        }

        /// <summary>
        /// Waits until task successfully completed or throws exception.
        /// </summary>
        /// <param name="task">Task to wait.</param>
        public void WaitTaskFinished(ManagedObjectReference task)
        {
            // Only the task's "info" property is watched; each change re-reads the whole TaskInfo.
            var taskFilterSpec = new PropertySpec { type = "Task", pathSet = new[] { "info" } };

            using (var waiter = new StateChangeTracer(_service, _serviceContent, task, taskFilterSpec))
            {
                waiter.InitializeFilter();

                // Queued and running states keep the loop waiting. Only success or error ends it.
                for (;;)
                {
                    waiter.WaitNextChange();
                    var taskInfo = waiter.GetProperty<TaskInfo>("info");

                    if (taskInfo.state == TaskInfoState.success)
                    {
                        break;
                    }

                    if (taskInfo.state != TaskInfoState.error)
                    {
                        continue;
                    }

                    // The task's own fault is wrapped so callers get the localized vSphere error.
                    throw new LocalizedFaultException { Faults = new List<LocalizedMethodFault> { taskInfo.error } };
                }
            }
        }

        /// <summary>
        /// Finds virtual machine in node by it's name.
        /// </summary>
        /// <param name="host">Host node.</param>
        /// <param name="machineName">Virtual machine name.</param>
        /// <returns>Virtual machine moref if found; null otherwise.</returns>
        public ManagedObjectReference FindMachine(ManagedObjectReference host, string machineName)
        {
            var hostObject = new HostObjectTraversal(host, _service, _serviceContent);

            // Returns null when no machine with that name is found on the host.
            return hostObject.FindMachine(machineName);
        }
    }
}
