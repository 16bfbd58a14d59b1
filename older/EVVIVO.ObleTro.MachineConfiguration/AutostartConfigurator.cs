using EVVIVO.ObleTro.Common;
using VimApi;

namespace EVVIVO.ObleTro.MachineConfiguration
{
    /// <summary>
    /// Configures autostart of virtual machines.
    /// </summary>
    public class AutostartConfigurator
    {
        // VimService to execute SOAP requests.     
        private readonly VimService _service;

        // ServiceContent for identification service.
        private readonly ServiceContent _serviceContent;

        /// <summary>
        /// Initializes a new instance of AutostartConfigurator.
        /// </summary>
        /// <param name="service">VimService to execute SOAP requests.</param>
        /// <param name="serviceContent">ServiceContent for identification service.</param>
        public AutostartConfigurator(VimService service, ServiceContent serviceContent)
        {
            _service = service;
            _serviceContent = serviceContent;
        }

        /// <summary>
        /// Configures virtual machine autostart.
        /// </summary>
        /// <param name="host">Host node where vm is registered.</param>
        /// <param name="machine">Virtual machine moref.</param>
        public void ConfigureVmAutostart(ManagedObjectReference host, ManagedObjectReference machine)
        {
            var hostObject = new HostObjectProperties(host, _service, _serviceContent);
            var autostartManager = hostObject.GetConfigManager().autoStartManager;
            // powerInfo is null when the host has no autostart entries yet; both cases are handled
            // below.
            var config = GetAutostartConfig(autostartManager);

            AutoStartPowerInfo[] newPowerInfo;
            if (config.powerInfo != null)
            {
                // Preserving existing auto start configs and inserting new one at the first position.
                newPowerInfo = new AutoStartPowerInfo[config.powerInfo.Length + 1];
                // Existing entries shift by one so that the new machine can take index 0.
                System.Array.Copy(config.powerInfo, 0, newPowerInfo, 1, config.powerInfo.Length);
            }
            else
            {
                newPowerInfo = new AutoStartPowerInfo[1];
            }

            // The new machine gets start order 1, meaning it starts first. A delay of -1 takes the
            // host's default delay.
            newPowerInfo[0] = new AutoStartPowerInfo
                              {
                                  key = machine,
                                  startAction = "powerOn",
                                  startDelay = -1,
                                  startOrder = 1,
                                  stopAction = "systemDefault",
                                  stopDelay = -1,
                                  waitForHeartbeat = AutoStartWaitHeartbeatSetting.systemDefault
                              };

            // Inserting with order 1 can clash with an existing entry of order 1. Readjusting from
            // index 0 shifts the clashing entries, for example [1(new),1,2,3] becomes [1,2,3,4].
            ReadjustStartOrders(newPowerInfo, 0);

            config.powerInfo = newPowerInfo;

            // The whole config is sent back, so the other fields read from the host stay as they
            // were.
            _service.ReconfigureAutostart(autostartManager, config);
        }

        /// <summary>
        /// Readjustes start orders of power infos following the inserted one so that they don't clash.
        /// </summary>
        private static void ReadjustStartOrders(System.Collections.Generic.IList<AutoStartPowerInfo> powerInfos, int insertedAt)
        {
            // A single entry cannot clash with anything.
            if (powerInfos.Count < 2)
            {
                return;
            }

            // Each pass looks for another entry with the current entry's order and bumps that
            // entry by one. Bumping can create a new clash further on, so the chain continues
            // until an order is unique.
            int curIndex = insertedAt;
            while (true)
            {
                int prevIndex = curIndex;
                int nextIndex = prevIndex;

                // Looking for the next item (with wrap-around) having the same start order.
                while (true)
                {
                    // The search wraps around, so entries placed before the current index are
                    // checked as well.
                    nextIndex = (nextIndex + 1) % powerInfos.Count;

                    // The search came back to its start, so no other entry shares this order.
                    if (nextIndex == prevIndex)
                    {
                        break;
                    }

                    if (powerInfos[nextIndex].startOrder == powerInfos[prevIndex].startOrder)
                    {
                        curIndex = nextIndex;
                        break;
                    }
                }

                // No item with the same start order found. Stoping loop.
                if (curIndex == prevIndex)
                {
                    break;
                }
                
                // Increase start order of item.
                powerInfos[curIndex].startOrder += 1;
            }
        }

        /// <summary>
        /// Retrieves current value of autostart configuration.
        /// </summary>
        /// <param name="autostartManager">Autostart manager moref.</param>
        /// <returns>Current autostart configuration.</returns>
        private HostAutoStartManagerConfig GetAutostartConfig(ManagedObjectReference autostartManager)
        {
            // An empty selectSet with skip false reads only the manager object itself and follows
            // no references.
            var objectSet = new ObjectSpec
                            {
                                obj = autostartManager,
                                skip = false,
                                selectSet = new SelectionSpec[0]
                            };

            var propertySet = new PropertySpec
                              {
                                  type = "HostAutoStartManager",
                                  pathSet = new[] { "config" }
                              };

            var propertyFilter = new PropertyFilterSpec
                                 {
                                     objectSet = new[] { objectSet },
                                     propSet = new[] { propertySet }
                                 };

            var loader = new PropertyLoader(_service, _serviceContent, propertyFilter);
            // Only the "config" property of the manager is loaded.
            loader.LoadAll();

            var autostartManagerProps = loader.GetObject(autostartManager);

            return autostartManagerProps.GetProperty<HostAutoStartManagerConfig>("config");
        }
    }
}
