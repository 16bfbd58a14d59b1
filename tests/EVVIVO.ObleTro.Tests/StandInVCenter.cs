using System;
using System.IO;
using EVVIVO.ObleTro.VCenterCommunication;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>A fresh copy of a sample inventory in a temp folder, served while the object lives.</summary>
    internal sealed class StandInVCenter : IDisposable
    {
        public const string SdkUrl = "https://127.0.0.10/sdk";
        public const string Admin = "administrator@vcenter.local";
        public const string AdminPassword = "Admin!23";
        public const string Reader = "reader@vcenter.local";
        public const string ReaderPassword = "Reader!23";

        private readonly string _previous = Environment.GetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY");

        public static string Repo
        {
            get
            {
                var repo = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(repo.FullName, "EVVIVO.ObleTro.sln")))
                    repo = repo.Parent;
                return repo.FullName;
            }
        }

        /// <summary>
        /// Puts a sample in place of the inventory that the stand-in server serves, for tests whose
        /// appliances its vShield Manager and SSH side must see, with a fresh vShield Manager.
        /// Returns the inventory's folder.
        /// </summary>
        public static string Serve(string sample)
        {
            var served = Environment.GetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY");
            var folder = Path.GetDirectoryName(served);
            File.Copy(Path.Combine(Repo, "stubs", "vcenter", sample), served, true);
            File.Delete(Path.Combine(folder, "vshield.xml"));
            return folder;
        }

        public StandInVCenter(string sample)
        {
            Directory = Path.Combine(Path.GetTempPath(), "obletro-vcenter-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(Directory);
            File.Copy(Path.Combine(Repo, "stubs", "vcenter", sample), Path.Combine(Directory, "inventory.xml"));
            Environment.SetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY", Path.Combine(Directory, "inventory.xml"));
        }

        public string Directory { get; private set; }

        public VCenterConnection Connect(string user, string password)
        {
            var connection = new VCenterConnection(SdkUrl, "en-US");
            connection.Login(user, password);
            return connection;
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY", _previous);
            System.IO.Directory.Delete(Directory, true);
        }
    }
}
