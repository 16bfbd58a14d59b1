/*
 * Opens an .ova archive as a tar file and validates it entirely in the constructor. The archive
 * must hold three or four entries, including a manifest, a descriptor and a disk, with an optional
 * certificate. The manifest's names must equal the entry names and its SHA1 hashes must match
 * hashes computed over those entries; otherwise OvaFormatException or OvaCorruptedException is
 * thrown. When a certificate entry is present, its subject's simple name becomes Publisher. The
 * object owns the tar reader, so it must be disposed, and entry streams are created from the
 * reader on demand.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using EVVIVO.ObleTro.Common;
using EVVIVO.ObleTro.Common.ErrorHandling;
using EVVIVO.ObleTro.Common.Tar;

namespace EVVIVO.ObleTro.Deployment
{
    /// <summary>
    /// Incapsulates *.ova appliance analysis logic.
    /// </summary>
    public sealed class OvaAnalyzer : IDisposable
    {
        private const string OvfExtension = ".ovf";
        private const string MfExtension = ".mf";
        private const string VmdkExtension = ".vmdk";
        private const string CertExtension = ".cert";

        /// <summary>
        /// Three entries are required and one more is allowed for the certificate, so only counts
        /// of 3 or 4 pass.
        /// </summary>
        private const int NumberOfNestedFiles = 3;

        private readonly string _ovaFilePath;
        private readonly TarReader _tarReader;
        private readonly NestedFileInfo _ovfFile;
        private readonly NestedFileInfo _diskFile;
        private readonly NestedFileInfo _certFile;
        private readonly string _certPublisher;
        private string _ovfContents;

        public OvaAnalyzer(string ovaFilePath)
        {
            Invariant.IsValidString(ovaFilePath, "ovaFilePath");

            _ovaFilePath = ovaFilePath;
            _tarReader = new TarReader(_ovaFilePath);

            try
            {
                var tarFiles = _tarReader.NestedFiles.ToList();
                if (tarFiles.Count != NumberOfNestedFiles && tarFiles.Count != NumberOfNestedFiles+1)
                    throw new OvaFormatException();

                // If several entries share an extension, only the first of each is used.
                NestedFileInfo manifestFile = tarFiles.FirstOrDefault(file => HasExtension(file.FileName, MfExtension));
                _ovfFile = tarFiles.FirstOrDefault(file => HasExtension(file.FileName, OvfExtension));
                _diskFile = tarFiles.FirstOrDefault(file => HasExtension(file.FileName, VmdkExtension));
                _certFile = tarFiles.FirstOrDefault(file => HasExtension(file.FileName, CertExtension));
            
                if (manifestFile == null || _ovfFile == null || _diskFile == null)
                    throw new OvaFormatException();   

                CheckMfFileHashes(manifestFile, _ovfFile, _diskFile);

                if (_certFile != null)
                {
                    using (Stream certStream = _certFile.CreateStream())
                    {
                        var certAnalyzer = new CertFileAnalyzer(certStream);
                        certAnalyzer.Analyze();
                        _certPublisher = certAnalyzer.Publisher;
                        // This flag is set only when a certificate entry exists and has been
                        // parsed, which is what the Publisher getter relies on.
                        ContainsCertificate = true; 
                    }
                }
            }
            catch
            {
                // The caller never gets an analyzer that failed its checks, so the archive is closed here.
                _tarReader.Dispose();
                throw;
            }
        }

        public void Dispose()
        {
            _tarReader.Dispose();
        }

        public string OvaFilePath { get { return _ovaFilePath; }}

        public long OvaFileSize { get { return _tarReader.Length; } }

        public string OvfContents
        {
            get
            {
                // The descriptor text is read once and cached in the field, and later reads return
                // the cached string.
                if (_ovfContents != null)
                    return _ovfContents;

                using (Stream ovfFileStream = _ovfFile.CreateStream())
                using (var ovfReader = new StreamReader(ovfFileStream))
                {
                    _ovfContents = ovfReader.ReadToEnd();
                }

                return _ovfContents;
            }
        }

        public NestedFileInfo VmdkFile { get { return _diskFile; } }

        public bool ContainsCertificate { get; private set; }

        public string Publisher
        {
            get
            {
                // Callers must test ContainsCertificate first, because this check fails for an
                // archive without a certificate.
                Invariant.IsTrue(ContainsCertificate, "Check ContainsCertificate is true first.");
                Invariant.IsNotNull(_certPublisher, "_certPublisher");
                return _certPublisher;
            }
        }

        private static void CheckMfFileHashes(
            NestedFileInfo manifestFile, NestedFileInfo ovfFile, NestedFileInfo diskFile)
        {
            using (Stream diskFileStream = diskFile.CreateStream())
            using (Stream ovfFileStream = ovfFile.CreateStream())
            using (Stream manifestStream = manifestFile.CreateStream())
            {
                var manifestAnalyzer = new MfFileAnalyzer(manifestStream);
                manifestAnalyzer.Analyze();

                // The names are compared before any hashing, so a mismatched name fails without
                // reading the disk entry.
                if (manifestAnalyzer.OvfFileName != ovfFile.FileName)
                    throw new OvaFormatException();

                if (manifestAnalyzer.VmdkFileName != diskFile.FileName)
                    throw new OvaFormatException();

                ValidateSha1(ovfFileStream, manifestAnalyzer.OvfFileSha1);
                ValidateSha1(diskFileStream, manifestAnalyzer.VmdkFileSha1);
            }
        }

        private static void ValidateSha1(Stream stream, string sha1)
        {
            // The comparison ignores case because ComputeSha1 produces upper-case hex while the
            // manifest may not.
            if (!sha1.Equals(ComputeSha1(stream), StringComparison.OrdinalIgnoreCase))
                throw new OvaCorruptedException();
        }

        private static string ComputeSha1(Stream stream)
        {
            using (var sha1Managed = new SHA1Managed())
            {
                byte[] hashBytes = sha1Managed.ComputeHash(stream);

                // BitConverter produces pairs such as "3F-2C", and removing the dashes leaves
                // "3F2C", which is 40 hex characters for a full SHA1 hash.
                return BitConverter
                    .ToString(hashBytes)
                    .Replace("-", String.Empty);
            }
        }

        private static bool HasExtension(string fileName, string extension)
        {
            Invariant.IsValidString(fileName,"fileName");
            Invariant.IsValidString(extension, "extension");
            // Path.GetExtension keeps the dot, so "disk.VMDK" yields ".VMDK", which matches
            // ".vmdk" when case is ignored.
            return Path.GetExtension(fileName).Equals(extension, StringComparison.OrdinalIgnoreCase);
        }
    }
}
