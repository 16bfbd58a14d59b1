/*
 * Converts a certificate into PEM text, or its chain when one is present, and can also turn that
 * text into a Base64 blob with LF line endings. The public methods prefer the chain over the
 * single certificate. Each certificate passes through AddCertificateToPem, which appends one
 * BEGIN/END block to a shared StringBuilder, so a chain yields the blocks one after another in
 * enumeration order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Text;

namespace EVVIVO.ObleTro.Common.CertificateValidation
{
    public static class CertificateUtils
    {
        public static string CertificateAsPemLinuxBase64String(CertificateInfo certificateInfo)
        {
            // An empty PEM result, such as for a null certificateInfo, encodes to an empty Base64
            // string.
            return ToBase64LinuxString(CertificateAsPemString(certificateInfo));
        }

        public static string CertificateAsPemString(CertificateInfo certificateInfo)
        {
            if (certificateInfo == null)
            {
                return String.Empty;
            }

            // A non-empty chain is used even when Certificate is also set; a null or empty chain
            // falls through to the single certificate.
            if (certificateInfo.ChainElements != null && certificateInfo.ChainElements.Count() > 0)
            {
                return AsPemString(certificateInfo.ChainElements);
            }
            
            if (certificateInfo.Certificate != null)
            {
                return AsPemString(certificateInfo.Certificate);
            }

            return String.Empty;
        }

        private static string AsPemString(IEnumerable<X509Certificate2> chain)
        {
            if (chain == null)
            {
                return string.Empty;
            }

            var strings = new StringBuilder();
            foreach (var certificate in chain)
            {
                AddCertificateToPem(certificate, strings);
            }

            return strings.ToString();
        }

        private static string AsPemString(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                return string.Empty;
            }

            var strings = new StringBuilder();
            AddCertificateToPem(certificate, strings);

            return strings.ToString();
        }

        private static void AddCertificateToPem(X509Certificate2 certificate, StringBuilder strings)
        {
            if (certificate == null)
            {
                return;
            }

            strings.AppendLine("-----BEGIN CERTIFICATE-----");

            // The Base64 body is cut into 64-character lines, so a 150-character body gives lines
            // of 64, 64 and 22. The do-while still writes one empty line when the body is empty.
            const int lineWidth = 64;
            var encodedCertificate = Convert.ToBase64String(certificate.RawData);
            var encodedLength = encodedCertificate.Length;
            var lineStart = 0;
            do
            {
                strings.AppendLine(encodedCertificate.Substring(lineStart, Math.Min(lineWidth, encodedLength - lineStart)));
                lineStart += lineWidth;
            } while (lineStart < encodedLength);

            strings.AppendLine("-----END CERTIFICATE-----");
        }

        private static string ToBase64LinuxString(string data)
        {
            // AppendLine uses Environment.NewLine, so on Windows the PEM contains CRLF; that is
            // changed to LF before the UTF-8 encoding.
            var linuxCrLfTextBuffer = data.Replace("\r\n", "\n");
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(linuxCrLfTextBuffer));
        }
    }
}
