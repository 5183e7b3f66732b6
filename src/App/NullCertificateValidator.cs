/*
 * Implements ICertificateValidator without checking anything: the validations and the certificate
 * path lookup return null, and the metadata lookup returns an empty array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.Interfaces;

namespace App
{
  class NullCertificateValidator : ICertificateValidator
  {
    public string ValidateFile(string dataFilePath)
    {
      return null;
    }

    public string ValidateFile(string dataFilePath, string certificateFilePath)
    {
      return null;
    }

    public string[] ValidateFiles(IEnumerable<string> dataFilePaths)
    {
      // Gives one null per input path, so the result keeps the count and order of the input; a
      // null sequence throws from Select.
      return dataFilePaths.Select(path => (string)null).ToArray();
    }

    public string GetCertificateFilePath(string dataFilePath)
    {
      return null;
    }

    public MetaDataData[] GetCertificateMetaData(string filePath)
    {
      return Array.Empty<MetaDataData>();
    }
  }
}
