/*
 * Parses a manifest that must have exactly two lines, each of the form SHA1(name)= hash. The first
 * line names the descriptor file and the second names the disk file. Any other line count, or a
 * line that does not match the pattern, throws OvaFormatException. The four properties are set
 * together, and only after both lines pass. Disposing the StreamReader also closes the stream that
 * was passed in.
 */
using System.IO;
using System.Text.RegularExpressions;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Deployment
{
    /// <summary>
    /// Incapsulates manifest file reading/parsing logic.
    /// </summary>
    public sealed class MfFileAnalyzer
    {
        /// <summary>
        /// Group 1 captures the file name and group 2 the hash; for example, "SHA1(a.ovf)= 3f2c"
        /// yields a.ovf and 3f2c.
        /// </summary>
        private const string MfLinePattern = @"SHA1\((.+)\)= (.+)";
        private readonly Stream _mfFileStream;

        public MfFileAnalyzer(Stream mfFileStream)
        {
            Invariant.IsNotNull(mfFileStream, "mfFileStream");

            _mfFileStream = mfFileStream;
        }

        public string OvfFileName { get; private set; }
        public string OvfFileSha1 { get; private set; }
        public string VmdkFileName { get; private set; }
        public string VmdkFileSha1 { get; private set; }

        public void Analyze()
        {
            using (var manifestReader = new StreamReader(_mfFileStream))
            {
                var mfLineRegex = new Regex(MfLinePattern);

                string firstLine = manifestReader.ReadLine();
                string secondLine = manifestReader.ReadLine();
                // A third ReadLine must return null, so a manifest with three or more lines fails
                // here.
                if (firstLine == null || secondLine == null || manifestReader.ReadLine() != null)
                    throw new OvaFormatException();

                Match firstLineMatch = mfLineRegex.Match(firstLine);
                if (!firstLineMatch.Success)
                    throw new OvaFormatException();

                string ovfFileName = firstLineMatch.Groups[1].Value;
                string ovfFileSha1 = firstLineMatch.Groups[2].Value;
                Invariant.IsValidString(ovfFileName, "ovfFileName");
                Invariant.IsValidString(ovfFileSha1, "ovfFileSha1");

                Match secondLineMatch = mfLineRegex.Match(secondLine);
                if (!secondLineMatch.Success)
                    throw new OvaFormatException();

                string vmdkFileName = secondLineMatch.Groups[1].Value;
                string vmdkFileSha1 = secondLineMatch.Groups[2].Value;
                Invariant.IsValidString(vmdkFileName, "vmdkFileName");
                Invariant.IsValidString(vmdkFileSha1, "vmdkFileSha1");

                OvfFileName = ovfFileName;
                OvfFileSha1 = ovfFileSha1;
                VmdkFileName = vmdkFileName;
                VmdkFileSha1 = vmdkFileSha1;
            }
        }
    }
}
