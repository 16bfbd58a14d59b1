/*
 * Contract for checking whether a certificate is recorded as installed for a server address, and
 * for installing it.
 */
using System;

namespace EVVIVO.ObleTro.Common.CertificateValidation
{
    public interface IServerCertificateStorage
    {
        bool IsInstalled(Uri address, CertificateInfo certificateValidationInfo);
        void Install(Uri address, CertificateInfo certificateValidationInfo);
    }
}
