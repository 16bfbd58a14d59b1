// Stands in for the network side of the machines the program reaches over HTTPS: vCenter's web
// address (the certificate probe) and the ESXi hosts' NFC disk upload. Serves every endpoint of its
// settings on its loopback address and port until it is stopped.
// Usage: mono StandInServer.exe <inventory.xml> <state folder>
using System;
using System.IO;
using System.Threading;

namespace StandInServer
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length != 2)
            {
                Console.Error.WriteLine("Usage: StandInServer.exe <inventory.xml> <state folder>");
                return 2;
            }
            try
            {
                var inventory = Path.GetFullPath(args[0]);
                var stateDir = Path.GetFullPath(args[1]);
                Directory.CreateDirectory(stateDir);
                var endpoints = Settings.Load(inventory);
                var certificates = new Certificates(stateDir);
                foreach (var endpoint in endpoints)
                {
                    var certificate = certificates.For(endpoint.Address, endpoint.CaSigned);
                    new HttpsListener(endpoint, certificate).Start();
                    Log("{0} listens on https://{1}:{2}/", endpoint.Name, endpoint.Address, endpoint.Port);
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
