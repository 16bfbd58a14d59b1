/*
 * Wraps vSphere calls on one virtual machine through a shared VimService and ServiceContent. Most
 * methods start a server-side task and return its reference without waiting, and WaitTaskFinished
 * can follow such a task until it succeeds or fails. SetDeviceConnectedOptions reads the machine's
 * device list and picks the nth device of a given type. It then sends a reconfigure spec that
 * edits only that device's connect flags. StartDrsDisabling applies per-machine DRS and HA
 * overrides to the compute resource that owns the host.
 */
using System.Collections.Generic;
using System.Linq;
using EVVIVO.ObleTro.Common;

using VimApi;

namespace EVVIVO.ObleTro.MachineConfiguration
{
  public class VmTasks
  {
    private readonly VimService _service;
    private readonly ServiceContent _serviceContent;

    public VmTasks(VimService service, ServiceContent serviceContent)
    {
      _service = service;
      _serviceContent = serviceContent;
    }

    public ManagedObjectReference StartPowerOn(ManagedObjectReference machine)
    {
      // Passes no host, so placement is left to the server.
      return _service.PowerOnVM_Task(machine, null);
    }

    public ManagedObjectReference StartPowerOff(ManagedObjectReference machine)
    {
      return _service.PowerOffVM_Task(machine);
    }

    public ManagedObjectReference StartDestroy(ManagedObjectReference machine)
    {
      return _service.Destroy_Task(machine);
    }

    public ManagedObjectReference StartReconfig(
      ManagedObjectReference machine,
      VirtualMachineConfigSpec spec)
    {
      return _service.ReconfigVM_Task(machine, spec);
    }

    /// <summary>
    /// deviceIndex counts only devices of DeviceType, ordered by key. Example: network cards with
    /// keys 4001 and 4000 give index 0 for key 4000 and index 1 for key 4001. An index at or past
    /// the count throws KeyNotFoundException.
    /// </summary>
    public ManagedObjectReference SetDeviceConnectedOptions<DeviceType>(
      ManagedObjectReference machine, 
      int deviceIndex,
      bool connected,
      bool startConnected)
      where DeviceType : VirtualDevice
    {
      var allDevices = GetDevices<DeviceType>(machine);
      if (allDevices.Length <= deviceIndex)
      {
        throw new KeyNotFoundException("Device not found: type=VirtualEthernetCard, index=" + deviceIndex);
      }

      var device = allDevices[deviceIndex];
      // Builds a new empty object of the device's runtime type instead of editing the fetched one,
      // so the edit spec carries only the key and the connect flags set below. First throws if the
      // type has no parameterless constructor.
      var constructorInfo = device.GetType().GetConstructors().First(c => c.GetParameters().Length == 0);

      var deviceClone = constructorInfo.Invoke(null) as VirtualDevice;
      deviceClone.key = device.key;
      deviceClone.connectable = new VirtualDeviceConnectInfo
      {
        connected = connected,
        startConnected = startConnected
      };

      var spec = new VirtualMachineConfigSpec
      {
        deviceChange = new[]
        {
          new VirtualDeviceConfigSpec
          {
            // With XmlSerializer, operationSpecified must be true or the optional enum field is
            // left out of the request.
            operation = VirtualDeviceConfigSpecOperation.edit,
            operationSpecified = true,
            device = deviceClone
          }
        }
      };

      return StartReconfig(machine, spec);
    }

    private T[] GetDevices<T>(ManagedObjectReference machine)
      where T : VirtualDevice
    {
      var deviceFilter = PropertyLoader.CreateSimpleFilter(machine, "config.hardware.device");
      var propLoader = new PropertyLoader(_service, _serviceContent, deviceFilter);
      propLoader.LoadAll();
      var deviceArr = propLoader.GetObject(machine).GetProperty<VirtualDevice[]>("config.hardware.device");
      // OfType also keeps subclasses of T, and sorting by key gives SetDeviceConnectedOptions a
      // stable index.
      return deviceArr.OfType<T>().OrderBy(d => d.key).ToArray();
    }

    public ManagedObjectReference StartDrsDisabling(ManagedObjectReference machine, ManagedObjectReference host)
    {
      var spec = new ClusterConfigSpecEx
        {
          drsVmConfigSpec = new[]
          {
            new ClusterDrsVmConfigSpec
            {
              // Automatic DRS is turned off for this machine, with behavior set to manual.
              info = new ClusterDrsVmConfigInfo
              {
                enabled = false,
                behavior = DrsBehavior.manual,
                key = machine
              }
            }
          },
          dasVmConfigSpec = new[]
          {
            new ClusterDasVmConfigSpec
            {
              // The HA settings fields are strings, so the enum names are passed through ToString.
              info = new ClusterDasVmConfigInfo
              {
                dasSettings = new ClusterDasVmSettings
                {
                  restartPriority = ClusterDasVmSettingsRestartPriority.disabled.ToString(),
                  isolationResponse = ClusterDasVmSettingsIsolationResponse.none.ToString()
                },
                key = machine
              }
            }
          }
        };

      var hostProps = new HostObjectProperties(host, _service, _serviceContent);
      var compute = hostProps.GetComputerResource();

      // With modify set to true the spec is applied as changes to the existing cluster
      // configuration, so only these per-machine entries are affected.
      return _service.ReconfigureComputeResource_Task(compute, spec, true);
    }

    /// <summary>
    /// Loops on property changes of the task's info. It returns when info becomes null or the state
    /// is success, and throws LocalizedFaultException holding the task's error when the state is
    /// error. Other states, such as queued or running, wait for the next change.
    /// </summary>
    public void WaitTaskFinished(ManagedObjectReference task)
    {
      var infoSpec = new PropertySpec { type = "Task", pathSet = new[] { "info" } };
      using (var tracer = new StateChangeTracer(_service, _serviceContent, task, infoSpec))
      {
        // The filter must be in place before WaitNextChange can report any change.
        tracer.InitializeFilter();

        for (;;)
        {
          tracer.WaitNextChange();
          var info = tracer.GetProperty<TaskInfo>("info");
          if (info == null)
            break;

          if (info.state == TaskInfoState.success)
            break;
          if (info.state == TaskInfoState.error)
          {
            throw new LocalizedFaultException
                  {
                    Faults = new List<LocalizedMethodFault> { info.error }
                  };
          }
        }
      }
    }

    /// <summary>
    /// Searches only below the given host, via HostObjectTraversal.
    /// </summary>
    public ManagedObjectReference FindMachine(ManagedObjectReference host, string machineName)
    {
      var traversal = new HostObjectTraversal(host, _service, _serviceContent);
      return traversal.FindMachine(machineName);
    }
  }
}
