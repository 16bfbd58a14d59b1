/*
 * Reads a whole certificate stream into memory, parses it as an X.509 certificate and exposes the
 * subject's simple name as Publisher. Analyze must run before Publisher is read, because Publisher
 * stays null until then.
 */
using System.IO;
using System.Security.Cryptography.X509Certificates;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Deployment
{
    /// <summary>
    /// Incapsulates certificate reading/parsing logic
    /// </summary>
    public sealed class CertFileAnalyzer
    {
        private readonly Stream _certFileStream;

        public CertFileAnalyzer(Stream certFileStream)
        {
            Invariant.IsNotNull(certFileStream, "certFileStream");
            _certFileStream = certFileStream;
        }

        public string Publisher { get; private set; } 
        
        public void Analyze()
        {
            // The buffer is sized from the stream's full Length, but reading starts at the
            // stream's current position, so the stream should be at its start.
            var certData = new byte[_certFileStream.Length];
            _certFileStream.Read(certData, 0, certData.Length);
            var cert = new X509Certificate2(certData);
            var commonName = cert.GetNameInfo(X509NameType.SimpleName, false);
            Invariant.IsNotNull(commonName, "commonName");
           
            Publisher = commonName;
        }
    }
}
