using System;
using System.IO;
using XmlToExcel;

namespace PlaUi.Utility
{
  /// <summary>
  /// Converts report XML by writing it to temporary files and running XmlToExcelManager over them.
  /// </summary>
  class ReportXmlConversion
  {
    /// <summary>
    /// Converts a string of ReportXml into a Html string
    /// </summary>
    /// <param name="reportXml"></param>
    /// <returns></returns>
    internal static string ConvertReportXmlStringToHtmlString(string reportXml)
    {
      // Errors are returned as the result text, so a caller cannot tell an exception message from
      // real HTML.
      try
      {
        string htmlFile = ConvertReportXmlStringToHtmlFile(reportXml);
        string html = File.ReadAllText(htmlFile);
        // The HTML file is removed once read so repeated conversions do not leave temporary files
        // behind.
        File.Delete(htmlFile);
        return html; 
      }
      catch (Exception e)
      {
        return e.Message;
      }
    }

    /// <summary>
    /// The input temp file is deleted after conversion, but if Convert throws it is left on disk.
    /// </summary>
    private static string CreateHtmlFileFromReportXml(string reportXml)
    {
      string temporaryFile = StringToTempFile(reportXml);
      const FileSaveFormat format = FileSaveFormat.Html;
      // GetTempFileName creates an empty file, so this deletes it and changes the extension to
      // obtain a free name ending in .htm.
      string outputFileName = GetTempFileNamWithExtension("htm");
      XmlToExcelManager.Convert(temporaryFile, outputFileName, format);
      File.Delete(temporaryFile);
      return outputFileName;
    }

    /// <summary>
    /// Converts a Report Xml string to a Html file
    /// </summary>
    /// <param name="reportXml"></param>
    /// <returns>Path to Html file.</returns>
    internal static string ConvertReportXmlStringToHtmlFile(string reportXml)
    {
      // A failure reaches the caller as its exception, never as a path.
      return CreateHtmlFileFromReportXml(reportXml);
    }

    private static string StringToTempFile(string reportXml)
    {
      string temporaryFile = Path.GetTempFileName();
      File.WriteAllText(temporaryFile, reportXml);
      return temporaryFile;
    }

    private static string GetTempFileNamWithExtension(string extension)
    {
      string filename = Path.GetTempFileName();
      File.Delete(filename);
      return Path.ChangeExtension(filename, extension);
    }
  }
}
