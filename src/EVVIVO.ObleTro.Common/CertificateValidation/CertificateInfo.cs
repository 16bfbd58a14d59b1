/*
 * Captures the result of a TLS certificate check as a self-contained snapshot. Construct copies
 * the server certificate, each chain element's certificate from its raw bytes, and the chain
 * status array, and keeps the policy errors alongside them. Consumers then read only these copies.
 * IntegratedChainStatusFlags folds every chain status entry into a single flag set.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace EVVIVO.ObleTro.Common.CertificateValidation
{
    public class CertificateInfo
    {
        /// <summary>
        /// It is necessary because <see cref="X509Certificate2"/> which was created using <see cref="X509Chain"/>
        /// also keeps references on all ChainElements and will not release them until own disposal.
        /// </summary>
        public static CertificateInfo Construct(X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // ChainElements and ChainStatus stay null when no chain is passed. ChainElements is
            // also null when the chain has no element collection.
            return new CertificateInfo
                             {
                                 Certificate = new X509Certificate2(certificate),
                                 ChainElements = chain != null && chain.ChainElements != null
                                                     ? chain.ChainElements.Cast<X509ChainElement>()
                                                           .Select(chainElement => new X509Certificate2(chainElement.Certificate.RawData)).ToArray()
                                                     : null,
                                 ChainStatus =
                                     chain != null
                                         ? ((X509ChainStatus[])chain.ChainStatus.Clone())
                                         : null,
                                 SslPolicyErrors = sslPolicyErrors
                             };
        }

        /// <summary>
        /// Private so that instances only come from Construct.
        /// </summary>
        private CertificateInfo() {}

        public X509ChainStatusFlags IntegratedChainStatusFlags
        {
            get
            {
                // A missing chain reads as no error, the same as a chain with no status entries.
                if (ChainStatus == null)
                {
                    return X509ChainStatusFlags.NoError;
                }

                var flags = X509ChainStatusFlags.NoError;
                foreach (var chainStatus in ChainStatus)
                {
                    // OR-ing merges the entries; for example, statuses NotTimeValid and
                    // UntrustedRoot give one value with both bits set.
                    flags |= chainStatus.Status;
                }

                return flags;
            }
        }

        public X509Certificate2 Certificate { get; private set; }

        public IEnumerable<X509Certificate2> ChainElements { get; private set; }

        public IEnumerable<X509ChainStatus> ChainStatus { get; private set; }

        public SslPolicyErrors SslPolicyErrors { get; private set; }
    }
}
