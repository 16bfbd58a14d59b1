// Stands in for what vCenter, its VIMS, the ESXi hosts and the package web server answer: vCenter's
// web address answers any request (the program sends one to see its certificate); VIMS lists the
// vCenter of the inventory to its accounts; a host's NFC lease URL takes the uploaded disk and
// records how many bytes arrived, where the vCenter stand-in's HttpNfcLeaseComplete reads it; the
// package web server serves the files of its folder (the network agent's .ovf and .cert).
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace StandInServer
{
    sealed class VCenter
    {
        public HttpResponse Handle(HttpRequest request)
        {
            return new HttpResponse(200, "text/plain", "vCenter stand-in\n");
        }
    }

    sealed class Nfc
    {
        private static readonly Regex UploadPath = new Regex("^/nfc/([^/]+)/disk-0\\.vmdk$");
        private readonly string _uploadsDir;

        public Nfc(string uploadsDir)
        {
            _uploadsDir = uploadsDir;
        }

        public HttpResponse Handle(HttpRequest request)
        {
            var match = UploadPath.Match(request.Path);
            if (!match.Success)
            {
                return new HttpResponse(404, "text/plain", "Not found\n");
            }
            if (request.Method != "POST")
            {
                return new HttpResponse(405, "text/plain", "Method not allowed\n");
            }
            var leaseId = System.Uri.UnescapeDataString(match.Groups[1].Value);
            if (leaseId == "." || leaseId == ".." || leaseId.IndexOfAny(new[] { '/', '\\', '\0' }) >= 0)
            {
                return new HttpResponse(400, "text/plain", "Bad lease\n");
            }
            var buffer = new byte[65536];
            long received = 0;
            int read;
            try
            {
                while ((read = request.Body.Read(buffer, 0, buffer.Length)) > 0)
                {
                    received += read;
                }
            }
            finally
            {
                Directory.CreateDirectory(_uploadsDir);
                var file = Path.Combine(_uploadsDir, leaseId + ".size");
                File.WriteAllText(file + ".tmp", received.ToString());
                File.Delete(file);
                File.Move(file + ".tmp", file);
                Program.Log("Lease {0}: received {1} of {2} bytes", leaseId, received, request.ContentLength);
            }
            return new HttpResponse(200, "text/plain", "");
        }
    }

    /// <summary>
    /// The integration server (VIMS) beside vCenter: GET /api/1.0/im/vsphere lists the inventory's
    /// vCenter by its instance UUID to a vCenter account (Basic, asked for with 401); / answers
    /// anyone (the certificate probe).
    /// </summary>
    sealed class Vims
    {
        private readonly string _inventory;

        public Vims(string inventory)
        {
            _inventory = inventory;
        }

        public HttpResponse Handle(HttpRequest request)
        {
            if (request.Path == "/")
            {
                return new HttpResponse(200, "text/plain", "VIMS stand-in\n");
            }
            var root = XDocument.Load(_inventory).Root;
            if (!root.Elements("account").Any(a => request.Authorized((string)a.Attribute("user"), (string)a.Attribute("password"))))
            {
                return new HttpResponse(401, "text/plain", "Unauthorized\n");
            }
            if (request.Method != "GET" || request.Path != "/api/1.0/im/vsphere")
            {
                return new HttpResponse(404, "text/plain", "Not found\n");
            }
            var infrastructure = new XElement("infrastructure",
                new XElement("serverId", (string)root.Element("about").Attribute("instanceUuid")),
                new XElement("address", (string)root.Attribute("address")));
            return new HttpResponse(200, "application/xml; charset=utf-8", new XElement("infrastructures", infrastructure).ToString());
        }
    }

    /// <summary>
    /// The package web server: GET of a file of its folder (or below), 404 for any other; and the
    /// package's certificate, network-agent.cert, which the local CA signs.
    /// </summary>
    sealed class Packages
    {
        private const string Certificate = "network-agent.cert";
        private readonly string _dir;
        private readonly Certificates _certificates;

        public Packages(string dir, Certificates certificates)
        {
            _dir = dir;
            _certificates = certificates;
        }

        public HttpResponse Handle(HttpRequest request)
        {
            var path = System.Uri.UnescapeDataString(request.Path).TrimStart('/');
            var file = path == Certificate ? _certificates.CodeSigning("network-agent", "Daldario Lab Stand-in") : Path.Combine(_dir, path);
            if (request.Method != "GET" || path.Split('/').Contains("..") || !File.Exists(file))
            {
                return new HttpResponse(404, "text/plain", "Not found\n");
            }
            return new HttpResponse(200, "application/octet-stream", File.ReadAllBytes(file));
        }
    }
}
