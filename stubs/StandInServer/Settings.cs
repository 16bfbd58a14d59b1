// Stands in for the network identity of the peers: the endpoints the stand-in server serves, read
// from the vCenter inventory (root @address, @port, @nfcPort, every host/@name, vshieldManager) and
// the package folder: vCenter, its VIMS port 7271, the ESXi hosts, the vShield Manager and the
// package web server at 127.0.0.30:80. Another peer is one more Endpoint in the list.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace StandInServer
{
    /// <summary>
    /// One address and port, its certificate kind and the handler of its requests.
    /// </summary>
    sealed class Endpoint
    {
        public string Name;
        public string Address;
        public int Port;
        /// <summary>false: self-signed, so the program asks the user; true: signed by the local CA the user trusts.</summary>
        public bool CaSigned;
        /// <summary>true: plain HTTP, no certificate.</summary>
        public bool Plain;
        public Func<HttpRequest, HttpResponse> Handle;
    }

    static class Settings
    {
        /// <param name="packagesDir">The folder the package web server serves; null: no package web server.</param>
        public static List<Endpoint> Load(string inventoryPath, string packagesDir, Certificates certificates)
        {
            var doc = new XmlDocument();
            doc.Load(inventoryPath);
            var root = doc.DocumentElement;
            var vcenter = new VCenter();
            var nfc = new Nfc(Path.Combine(Path.GetDirectoryName(inventoryPath), "uploads"));
            var endpoints = new List<Endpoint>
            {
                new Endpoint
                {
                    Name = "vCenter", Address = root.GetAttribute("address"), Port = int.Parse(root.GetAttribute("port")),
                    Handle = vcenter.Handle
                }
            };
            endpoints.Add(new Endpoint { Name = "VIMS", Address = root.GetAttribute("address"), Port = 7271, Handle = new Vims(inventoryPath).Handle });
            var vshield = root["vshieldManager"];
            if (vshield != null)
            {
                var manager = new VShieldManager(inventoryPath, vshield.GetAttribute("login"), vshield.GetAttribute("password"),
                    vshield.GetAttribute("supportedHostVersions").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries));
                endpoints.Add(new Endpoint { Name = "vShield Manager", Address = vshield.GetAttribute("address"), Port = 443, Handle = manager.Handle });
            }
            if (packagesDir != null)
            {
                endpoints.Add(new Endpoint { Name = "Package web server", Address = "127.0.0.30", Port = 80, Plain = true, Handle = new Packages(packagesDir, certificates).Handle });
            }
            var nfcPort = int.Parse(root.GetAttribute("nfcPort"));
            var seen = new HashSet<string>();
            foreach (XmlNode name in doc.SelectNodes("//host/@name"))
            {
                if (seen.Add(name.Value))
                {
                    endpoints.Add(new Endpoint
                    {
                        Name = "ESXi host " + name.Value, Address = name.Value, Port = nfcPort, CaSigned = true, Handle = nfc.Handle
                    });
                }
            }
            return endpoints;
        }
    }
}
