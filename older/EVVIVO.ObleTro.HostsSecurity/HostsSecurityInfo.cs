/*
 * Tracks which hosts are protected by a security virtual machine. It keeps a list of hosts and a
 * map from host moid to that host's defender VM, and a host counts as protected when its Moid has
 * an entry in the map. Hosts and defenders are added separately and in any order.
 */
using System.Collections.Generic;
using System.Linq;
using EVVIVO.ObleTro.Common;

namespace EVVIVO.ObleTro.HostsSecurity
{
    public class HostsSecurityInfo
    {
        private readonly List<HostDescription> _hostSystems = new List<HostDescription>();
        /// <summary>
        /// Keyed by the VM's HostMoid, so a later SetDefender for the same host replaces the
        /// earlier defender.
        /// </summary>
        private readonly Dictionary<string, VirtualMachine> _defenders = new Dictionary<string, VirtualMachine>();

        public HostsSecurityInfo()
        {
        }

        public HostsSecurityInfo(IEnumerable<HostDescription> hosts)
        {
            _hostSystems.AddRange(hosts);
        }

        public void AddHost(HostDescription host)
        {
            _hostSystems.Add(host);
        }

        public void SetDefender(VirtualMachine vm)
        {
            _defenders[vm.HostMoid] = vm;
        }

        public IList<HostDescription> GetProtectedHosts()
        {
            return _hostSystems.Where(host => _defenders.ContainsKey(host.Moid))
                .ToList();
        }

        public IList<HostDescription> GetUnprotectedHosts()
        {
            return _hostSystems.Where(host => !_defenders.ContainsKey(host.Moid))
                .ToList();
        }

        public IList<HostDescription> GetAllHosts()
        {
            // A read-only wrapper over the live list, so hosts added later through AddHost show
            // through it.
            return _hostSystems.AsReadOnly();
        }

        public bool IsProtectedHost(HostDescription host)
        {
            return _defenders.ContainsKey(host.Moid);
        }

        public VirtualMachine GetHostDefender(HostDescription host)
        {
            // Throws KeyNotFoundException for an unprotected host, so check IsProtectedHost first.
            return _defenders[host.Moid];
        }

        public HostDescription FindHostByName(string name)
        {
            // Exact, case-sensitive name match; returns the first such host, or null if none.
            return _hostSystems.FirstOrDefault(h => h.Name == name);
        }
    }
}
