// Stands in for the network identity of vCenter and its ESXi hosts: the endpoints the stand-in server
// serves, read from the vCenter inventory (root @address, @port, @nfcPort and every host/@name).
// Another peer is one more Endpoint in the list, with its own handler.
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
        public Func<HttpRequest, HttpResponse> Handle;
    }

    static class Settings
    {
        public static List<Endpoint> Load(string inventoryPath)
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
