/*
 * Collects the known hosts and, for each host, at most one endpoint-security and one
 * network-security appliance VM. The appliances are kept in dictionaries keyed by the Moid of the
 * host they run on, so hosts and appliances can be added in any order. Queries pair them by
 * comparing HostInfo.Moid with the VM's HostMoid. Setting a second appliance for the same host
 * replaces the first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.HostsSecurity
{
	public class HostsSecurityInfo
	{
		private readonly List<HostInfo> _hostSystems;

		/// <summary>
		/// Keyed by VirtualMachine.HostMoid; an appliance whose host was never added stays here but
		/// no host-based query or ToString ever reports it.
		/// </summary>
		private readonly Dictionary<string, VirtualMachine> _epSecSvms;

		private readonly Dictionary<string, VirtualMachine> _netSecSvms;

		public HostsSecurityInfo()
		{
			_hostSystems = new List<HostInfo>();
			_epSecSvms = new Dictionary<string, VirtualMachine>();
			_netSecSvms = new Dictionary<string, VirtualMachine>();
		}

		public HostsSecurityInfo(IEnumerable<HostInfo> hosts)
		{
			_hostSystems = new List<HostInfo>(hosts);
			_epSecSvms = new Dictionary<string, VirtualMachine>();
			_netSecSvms = new Dictionary<string, VirtualMachine>();
		}

		public void AddHost(HostInfo host)
		{
			_hostSystems.Add(host);
		}

		public void SetEpSecSvm(VirtualMachine vm)
		{
			// Indexer assignment, not Add, so a repeated host Moid overwrites instead of throwing.
			_epSecSvms[vm.HostMoid] = vm;
		}

		public void SetNetExtSvm(VirtualMachine vm)
		{
			_netSecSvms[vm.HostMoid] = vm;
		}

		public IEnumerable<HostInfo> GetEpSecProtectedHosts()
		{
			// ToList takes a snapshot, so hosts or appliances added later do not change the
			// returned sequence.
			return _hostSystems.Where(IsEpSecSvmInstalled).ToList().AsReadOnly();
		}

		public System.Collections.ObjectModel.ReadOnlyCollection<HostInfo> GetNetExtProtectedHosts()
		{
			return _hostSystems.Where(IsNetExtSvmInstalled).ToList().AsReadOnly();
		}

		public IEnumerable<HostInfo> GetAllHosts()
		{
			// Wraps the live list, so hosts added afterwards show up through the returned
			// collection.
			return _hostSystems.AsReadOnly();
		}

		public bool IsEpSecSvmInstalled(HostInfo host)
		{
			return _epSecSvms.ContainsKey(host.Moid);
		}

		public bool IsNetExtSvmInstalled(HostInfo host)
		{
			return _netSecSvms.ContainsKey(host.Moid);
		}

		public VirtualMachine GetEpSecSvm(HostInfo host)
		{
			// Throws KeyNotFoundException when the host has no appliance; call IsEpSecSvmInstalled
			// first.
			return _epSecSvms[host.Moid];
		}

		public VirtualMachine GetNetExtSvm(HostInfo host)
		{
			return _netSecSvms[host.Moid];
		}

		public HostInfo FindHostByName(string name)
		{
			// Exact, case-sensitive match on the first host with that name; returns null when none
			// matches.
			return _hostSystems.FirstOrDefault(h => h.Name == name);
		}

		public override string ToString()
		{
			var sb = new StringBuilder();

			foreach (var host in _hostSystems)
			{
				// Hosts without an appliance print NONE, giving lines such as "Host: h1 (v1);
				// EPsec SVM: NONE; NetX SVM: NONE".
				string epSecSvmName = _epSecSvms.ContainsKey(host.Moid) ? _epSecSvms[host.Moid].Name : "NONE";
				string netSecSvmName = _netSecSvms.ContainsKey(host.Moid) ? _netSecSvms[host.Moid].Name : "NONE";
				string str = string.Format("Host: {0} ({1}); EPsec SVM: {2}; NetX SVM: {3}", host.Name, host.EsxVersion,
					epSecSvmName, netSecSvmName);

				sb.AppendLine(str);
			}

			return sb.ToString();
		}
	}
}
