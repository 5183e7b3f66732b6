/*
 * Checks a file against a hash stored as text in a companion certificate file. HashValidatorBase
 * runs the check, while each subclass supplies the hash algorithm, the certificate extension and
 * the way hash bytes become text. Validation returns null on success and an error message
 * otherwise, so a certificate only validates under the subclass whose format it uses.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace NormeRex.DataCertification.HashAlgorithms
{
  public class NivoHashValidator : HashValidatorBase
  {
    public NivoHashValidator() { }

    protected override string CertificateFileExtension => ".md5";

    protected override HashAlgorithm GetHashAlgorithm() { return MD5.Create(); }

    protected override string ConvertHashToString(byte[] hash)
    {
      // Gives lowercase hex with no separators, e.g. bytes 0xAB, 0x01 become "ab01".
      return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
    }
  }

  public class SHA256HashValidator : HashValidatorBase
  {
    public SHA256HashValidator() { }

    protected override string CertificateFileExtension => ".sha256";

    protected override HashAlgorithm GetHashAlgorithm() { return SHA256.Create(); }

    protected override string ConvertHashToString(byte[] hash)
    {
      // A 32-byte SHA-256 digest becomes a 44-character Base64 string.
      return Convert.ToBase64String(hash);
    }
  }

  public abstract class HashValidatorBase
  {
    protected abstract string CertificateFileExtension { get; }
    protected abstract HashAlgorithm GetHashAlgorithm();
    protected abstract string ConvertHashToString(byte[] hash);

    protected HashValidatorBase() { }

    public string GetCertificateFilePath(string originalFilePath)
    {
      return originalFilePath + CertificateFileExtension;
    }

    public string ValidateCertificateFile(string certificateFilePath, string originalFilePath = null)
    {
      if (!File.Exists(certificateFilePath))
      {
        return "Certificate file '" + certificateFilePath + "' does not exist.";
      }

      // Without an explicit path, the certificate's last extension is dropped, e.g.
      // "data/a.csv.md5" gives "data/a.csv".
      originalFilePath = originalFilePath ?? ReplaceLastOccurrence(certificateFilePath);
      if (!File.Exists(originalFilePath))
      {
        return "Original file '" + originalFilePath + "' does not exist.";
      }

      var expectedOutput = ComputeAndConvertHash(originalFilePath);
      // The whole certificate text must equal the computed string exactly, so a trailing newline
      // or different letter case fails.
      if (!string.Equals(File.ReadAllText(certificateFilePath), expectedOutput))
      {
        return "The data in the file has changed.";
      }

      return null; // Success
    }

    private string ReplaceLastOccurrence(string source)
    {
      return Path.Combine(Path.GetDirectoryName(source), Path.GetFileNameWithoutExtension(source));
    }

    private string ComputeAndConvertHash(string filePath)
    {
      // Both the algorithm and the stream are disposed after one hash.
      using (var algorithm = GetHashAlgorithm())
      using (var stream = File.OpenRead(filePath))
      {
        var hash = algorithm.ComputeHash(stream);
        return ConvertHashToString(hash);
      }
    }
  }
}
