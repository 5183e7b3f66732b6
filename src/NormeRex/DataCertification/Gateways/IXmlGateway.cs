/*
 * Declares certificate storage: writing a Certificate for a data file and returning a string,
 * reading a Certificate or its key-value metadata back from a path, and deriving a certificate
 * file name from a data file path.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.DataCertification.Gateways
{
    public interface IXmlGateway
    {
        string WriteCertificate(Certificate data, string originalFileDestination);
        Certificate ReadCertificate(string certificatePath);
        IEnumerable<KeyValuePair<string, string>> GetCertificationMetaData(string certificatePath);
        /// <summary>
        /// The Obsolete attribute makes each use raise a build warning naming
        /// GetCertificateFileName as the replacement.
        /// </summary>
        [Obsolete("GetCertificateFileNameLegacy is deprecated, please use GetCertificateFileName instead.")]
        string GetCertificateFileNameLegacy(string dataFilePath);
        string GetCertificateFileName(string dataFilePath);
    }
}
