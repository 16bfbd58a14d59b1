// Stands in for what vCenter and the ESXi hosts answer over HTTPS: vCenter's web address answers
// any request (the program sends one to see its certificate); a host's NFC lease URL takes the
// uploaded disk and records how many bytes arrived, where the vCenter stand-in's HttpNfcLeaseComplete
// reads it.
using System.IO;
using System.Text.RegularExpressions;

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
}
