/*
 * Checks that a virtual disk upload reaches the host's NFC URL over HTTPS and that the host's
 * certificate then validates with no SSL policy errors. The test prepares program state and TLS
 * first, uploads an in-memory disk, then reads back the size file found for its lease under the
 * inventory's folder.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Security;
using EVVIVO.ObleTro.Common.CertificateValidation;
using EVVIVO.ObleTro.Deployment;
using Xunit;

namespace EVVIVO.ObleTro.Tests
{
    /// <summary>
    /// The program's HTTPS requests reach the stand-in server that .ci/run (or start.sh) starts for the
    /// inventory named by OBLETRO_VCENTER_INVENTORY: vCenter at 127.0.0.10, ESXi host 127.0.0.11.
    /// </summary>
    public class StandInServerTests
    {
        private static string InventoryDir()
        {
            var inventory = Environment.GetEnvironmentVariable("OBLETRO_VCENTER_INVENTORY");
            // A run outside .ci/run fails here with this message rather than later with a missing
            // folder.
            Assert.False(string.IsNullOrEmpty(inventory), "OBLETRO_VCENTER_INVENTORY is not set: run the tests with .ci/run.");
            return Path.GetDirectoryName(inventory);
        }

        private static void InitLikeProgram()
        {
            ProgramState.Init();
            // This is process-wide, so it also covers the uploader's and the certificate helper's
            // requests below.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls;
        }

        [Fact]
        public void DiskUploadReachesTheHostsNfcUrlWhoseCertificateIsTrusted()
        {
            InitLikeProgram();
            // A random lease name keeps each run's size file apart, as uploads/test-<32 hex
            // digits>.size.
            var lease = "test-" + Guid.NewGuid().ToString("N");
            var sizeFile = Path.Combine(InventoryDir(), "uploads", lease + ".size");
            using (var disk = new MemoryStream(new byte[10123]))
            {
                // As UploadingStage does with the lease's device URL and the host it connected to.
                var uploader = new DiskUploader(disk);
                uploader.UploadVirtualDisk(("https://*:443/nfc/" + lease + "/disk-0.vmdk").Replace("*", "127.0.0.11"));
                Assert.True(uploader.LoadError == null, "Upload failed: " + uploader.LoadError);
                // WaitOne(0) does not block, so completion must already be signalled when
                // UploadVirtualDisk returns.
                Assert.True(uploader.LoadCompletedEvent.WaitOne(0));
                Assert.Equal(100, uploader.PercentLoaded);
            }
            var host = new Uri("https://127.0.0.11/");
            // 10123 is the MemoryStream's length; the file is deleted afterwards so the uploads
            // folder does not grow across runs.
            Assert.Equal("10123", File.ReadAllText(sizeFile));
            File.Delete(sizeFile);
            var info = CertificateHelper.Instance.GetCertificateInfo(host);
            Assert.Equal(SslPolicyErrors.None, info.SslPolicyErrors);
        }
    }
}
