/*
 * Contract that decides whether a certificate described by CertificateInfo is acceptable.
 */
namespace EVVIVO.ObleTro.Common.CertificateValidation
{
    public interface ICertificateValidationLogic
    {
        bool CheckIfValid(CertificateInfo certificateInfo);
    }
}
