/*
 * Declares checking a data file against its certificate file, returning strings for a given
 * identifier, certification method and optional PC fingerprint check.
 */
using NormeRex.DataCertification.Gateways;
using System.Collections.Generic;

namespace NormeRex.DataCertification
{
    public interface IValidator
    {
        IEnumerable<string> ValidateCertificateFile(string dataFilePath, string primaryIdentifier, string certificateFilePath, CertificationMethod certificationMethod, bool checkIsFromThisPc,string pcFingerPrint);
    }
}
