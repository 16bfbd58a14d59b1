/*
 * Loads every virtual machine from vCenter on a background worker and fills the repair discovery
 * result. It builds a moid-keyed map of all machines, the subset that are security machines, the
 * total count, and the highest vm-N number, which SingleThreadedSvmDiscoverer later uses for its
 * probe limit. A property filter over a container view fetches only name, vApp products and host
 * for each machine, and each result becomes a VirtualMachine object. ResultHandler gets the data
 * and the worker's error, which is null on success.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text.RegularExpressions;
using System.Threading;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Gui.VShieldApi;

namespace EVVIVO.ObleTro.Gui.WizardSteps.Repair
{
    internal class VmListLoader
    {
        /// <summary>
        /// One worker per loader; calling Start again while it is still busy makes RunWorkerAsync
        /// throw.
        /// </summary>
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        private readonly RepairData _data;

        public Action<RepairData, Exception> ResultHandler;

        public VmListLoader(RepairData data)
        {
            _data = data;
            _worker.RunWorkerCompleted += _worker_RunWorkerCompleted;
            _worker.DoWork += _worker_DoWork;
            ResultHandler = null;
        }

        public void Start()
        {
            _worker.RunWorkerAsync();
        }

        void _worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Sets the worker thread's UI culture to the program language, so resource messages
            // made on this thread match the rest of the program.
            System.Threading.Thread.CurrentThread.CurrentUICulture = System.Globalization.CultureInfo.GetCultureInfo(Program.Language);
            LoadVMList(_data);
        }

        void _worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
            if (ResultHandler != null)
                ResultHandler(_data, e.Error);
        }

        private void LoadVMList(RepairData data)
        {
            VimApi.VimService service = data.commObject.VCenter.Service;
            VimApi.ServiceContent serviceContent = data.commObject.VCenter.ServiceContent;

            var fs = BuildFilterSpec(service, serviceContent);
            var propertyLoader = new PropertyLoader(service, serviceContent, fs);
            propertyLoader.LoadAll();

            uint totalVm = 0;
            uint maxVmMoIdNum = 0;
            // Only moids of the exact form vm-<digits> count toward the maximum: vm-340 gives 340,
            // while vm-340-2 or a number past the uint range is logged and left out of the
            // maximum, though the machine is still listed.
            var regex = new Regex(@"^vm-(\d+)$");
            foreach (PropertyLoader.ObjectProps vmProps in from obj in propertyLoader.Objects
                                                           where obj.type == "VirtualMachine"
                                                           select obj)
            {
                totalVm++;

                string moid = vmProps.moid.Value;
                Match match = regex.Match(moid);
                uint moIdNum;
                if (match.Success && uint.TryParse(match.Groups[1].Value, out moIdNum))
                    maxVmMoIdNum = Math.Max(moIdNum, maxVmMoIdNum);
                else
                    Program.Log.WriteMessage(string.Format("Can`t parse MoId number: {0}", moid),
                                             TraceLevel.Error);

                VirtualMachine vm = ToVirtualMachineObject(vmProps);
                // Every machine is added here, whether or not its moid parsed.
                data.discoveryResult.virtualMachines.Add(moid, vm);

                // Security machines stay in virtualMachines as well, so deployedNorvevelSvms is a
                // subset of it.
                if (HostsSecurity.ProductSecurityChecker.IsSecurityMachineStatic(vm))
                    data.discoveryResult.deployedNorvevelSvms.Add(moid, vm);
            }

            // Written after the loop; with no parsable moid the maximum stays 0, and totalVms
            // counts every machine, parsed or not.
            data.discoveryResult.totalVms = totalVm;
            data.discoveryResult.maxVmMoIdNumber = maxVmMoIdNum;
        }

        private VimApi.PropertyFilterSpec BuildFilterSpec(VimApi.VimService service,
                                                          VimApi.ServiceContent content)
        {
            // The view covers the root folder recursively, so machines in nested folders are
            // included.
            VimApi.ManagedObjectReference viewMgr = service.CreateContainerView(content.viewManager,
                                                                                content.rootFolder,
                                                                                new[] { "VirtualMachine" },
                                                                                true);

            // skip = true leaves the view object out of the results; the traversal through its
            // view property reaches the machines, which are returned.
            var objSpec = new VimApi.ObjectSpec{obj = viewMgr, skip = true};

            var tSpec = new VimApi.TraversalSpec
                            {
                                type = "ContainerView",
                                path = "view",
                                skip = false
                            };
            objSpec.selectSet = new VimApi.SelectionSpec[] { tSpec };

            // all = false limits each machine to these three properties, the only ones
            // ToVirtualMachineObject reads.
            var propSpec = new VimApi.PropertySpec
                               {
                                   type = "VirtualMachine", all = false, pathSet = new[]
                                                                                                      {
                                                                                                                "name",
                                                                                                                "config.vAppConfig.product",
                                                                                                                "runtime.host"
                                                                                                      }
                               };

            return new VimApi.PropertyFilterSpec
                         {
                             objectSet = new[]{objSpec},
                             propSet = new[]{propSpec},
                         };
        }

        private static VirtualMachine ToVirtualMachineObject(PropertyLoader.ObjectProps virtualMachineContent)
        {
            var vm = new VirtualMachine
                         {
                             InstalledProducts = null,
                             ServerObject = virtualMachineContent.moid
                         };

            ICollection<VimApi.DynamicProperty> props = virtualMachineContent.properties;
            vm.Name = (string)GetPropertyOrNull(props, "name");
            // The host reference is reduced to its moid string; a missing property yields null.
            vm.HostMoid = (string)GetPropertyOrNull(props, "runtime.host",
                                                    val => (val as VimApi.ManagedObjectReference).Value);
            // A machine without vApp products gets an empty list instead of null.
            vm.InstalledProducts = (IList<VimApi.VAppProductInfo>)GetPropertyOrNull(props, "config.vAppConfig.product")
                                   ?? new List<VimApi.VAppProductInfo>();

            return vm;
        }

        private static object GetPropertyOrNull(IEnumerable<VimApi.DynamicProperty> properties,
                                                string propertyName,
                                                Func<object, object> mapping = null)
        {
            // Takes the first property with that name; the mapping runs only when it is found, so
            // a missing property gives null and is not mapped.
            VimApi.DynamicProperty prop = properties.FirstOrDefault(p => p.name == propertyName);
            object result = null;
            if (prop != null)
                result = mapping != null ? mapping(prop.val) : prop.val;
            return result;
        }
    }
}
