/*
 * Adds a virtual machine to a host's automatic startup list. The host's autostart manager is found
 * through HostObjectProperties, its current config is read with a single-object PropertyLoader
 * query, and a rebuilt power-info array is written back with ReconfigureAutostart. The machine's
 * entry goes first with start order 1, and any earlier entry for the same machine is dropped.
 * ReadjustStartOrders then pushes colliding start orders of the other entries upward along the
 * chain of clashes it follows.
 */
using System;
using System.Collections.Generic;
using EVVIVO.ObleTro.Common;

using VimApi;

namespace EVVIVO.ObleTro.MachineConfiguration
{
  public class AutostartConfigurator
  {
    private readonly VimService _service;
    private readonly ServiceContent _serviceContent;

    public AutostartConfigurator(VimService service, ServiceContent serviceContent)
    {
      _service = service;
      _serviceContent = serviceContent;
    }

    public void ConfigureVmAutostart(
      ManagedObjectReference host, 
      ManagedObjectReference machine)
    {
      var hostProps = new HostObjectProperties(host, _service, _serviceContent);
      var autostartManager = hostProps.GetConfigManager().autoStartManager;
      var config = GetAutostartConfig(autostartManager);

      AutoStartPowerInfo[] powerInfos;
      if (config.powerInfo != null)
      {
        // An entry the machine already has is replaced, not repeated.
        var otherInfos = Array.FindAll(config.powerInfo, info => info.key.Value != machine.Value);
        // Slot 0 is left empty here and filled with the machine's entry below; the remaining
        // entries keep their relative order in slots 1..n.
        powerInfos = new AutoStartPowerInfo[otherInfos.Length + 1];
        Array.Copy(otherInfos, 0, powerInfos, 1, otherInfos.Length);
      }
      else
      {
        powerInfos = new AutoStartPowerInfo[1];
      }

      powerInfos[0] = new AutoStartPowerInfo
        {
          key = machine,
          startAction = "powerOn",
          startDelay = -1,
          startOrder = 1,
          stopAction = "guestShutdown",
          stopDelay = 120, // this is a default value from VIC
          waitForHeartbeat = AutoStartWaitHeartbeatSetting.systemDefault
        };

      ReadjustStartOrders(powerInfos, 0);

      config.powerInfo = powerInfos;
      _service.ReconfigureAutostart(autostartManager, config);
    }

    /// <summary>
    /// Follows a chain of collisions from insertedAt. It scans circularly from the current index
    /// for the first other entry with the same start order, adds one to that entry, and repeats
    /// from it; it stops when a full lap finds no match. Example: orders [1,1,2,5] become
    /// [1,2,3,5], because index 1 rises to 2, clashes with index 2, which rises to 3.
    /// </summary>
    private static void ReadjustStartOrders(IList<AutoStartPowerInfo> powerInfos, int insertedAt)
    {
      if (powerInfos.Count < 2)
        return;

      int duplicationId = insertedAt;
      for (;;)
      {
        var currentId = duplicationId;
        var scanId = currentId;

        for (;;)
        {
          scanId = (scanId + 1) % powerInfos.Count;

          if (scanId == currentId)
            break; 

          if (powerInfos[scanId].startOrder == powerInfos[currentId].startOrder)
          {
            duplicationId = scanId;
            break;
          }
        }

        if (duplicationId == currentId)
          break;

        powerInfos[duplicationId].startOrder++;
      }
    }

    private HostAutoStartManagerConfig GetAutostartConfig(
      ManagedObjectReference autostartManager)
    {
      // skip = false and an empty selectSet limit the query to the autostart manager itself, with
      // no traversal to other objects.
      var objectSet = new ObjectSpec
        {
          obj = autostartManager,
          skip = false,
          selectSet = new SelectionSpec[0]
        };

      var propSet = new PropertySpec
        {
          type = "HostAutoStartManager",
          pathSet = new[] { "config" }
        };

      var filter = new PropertyFilterSpec
        {
          objectSet = new[] { objectSet },
          propSet = new[] { propSet }
        };

      var propLoader = new PropertyLoader(_service, _serviceContent, filter);
      propLoader.LoadAll();

      var autostartManagerProps = propLoader.GetObject(autostartManager);
      return autostartManagerProps.GetProperty<HostAutoStartManagerConfig>("config");
    }
  }
}
