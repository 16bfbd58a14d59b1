// Stands in for the network side of the machines the program reaches over HTTP(S): vCenter's web
// address (the certificate probe), its VIMS, the ESXi hosts' NFC disk upload, the vShield Manager's
// REST APIs and the web server of the network agent package. Serves every endpoint of its settings
// on its loopback address and port until it is stopped.
// Usage: mono StandInServer.exe <inventory.xml> <state folder> [<package folder>]
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2 && args.Length != 3)
            {
                Console.Error.WriteLine("Usage: StandInServer.exe <inventory.xml> <state folder> [<package folder>]");
                return 2;
            }
            try
            {
                var inventory = Path.GetFullPath(args[0]);
                var stateDir = Path.GetFullPath(args[1]);
                Directory.CreateDirectory(stateDir);
                var certificates = new Certificates(stateDir);
                var endpoints = Settings.Load(inventory, args.Length > 2 ? Path.GetFullPath(args[2]) : null, certificates);
                foreach (var endpoint in endpoints)
                {
                    var certificate = endpoint.Plain ? null : certificates.For(endpoint.Address, endpoint.CaSigned);
                    new HttpsListener(endpoint, certificate).Start();
                    Log("{0} listens on http{1}://{2}:{3}/", endpoint.Name, endpoint.Plain ? "" : "s", endpoint.Address, endpoint.Port);
                }
                // The pid file tells the start script that every endpoint listens.
                File.WriteAllText(Path.Combine(stateDir, "standin.pid"), System.Diagnostics.Process.GetCurrentProcess().Id + "\n");
                Thread.Sleep(Timeout.Infinite);
                return 0;
            }
            catch (Exception ex)
            {
                Log("Stopped: {0}", ex is InvalidOperationException ? ex.Message : ex.ToString());
                return 1;
            }
        }

        public static void Log(string format, params object[] args)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff ") + string.Format(format, args));
        }
    }
}
