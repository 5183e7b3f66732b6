/*
 * Diagnostic plug-in that shows where an upload and its raw data ended up. Import echoes the
 * uploaded name and the unique stored path as HTML. BuildHtmlReport writes the run's raw-data
 * settings, that path combined with the system root, and whether the file exists on this machine
 * to the output file. Both build their HTML paragraphs through AddDetail.
 */
using AssayPlugIns;
using AssayPlugIns.Analysis;
using AssayPlugIns.Utility;
using QuavaRia;
using NormeRex.PlugIns.Interfaces;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace AssayPlugIns
{
    public class TestFileUpload : AnalysisPlugInBase, IAnalysisPlugIn
    {
        /// <summary>
        /// standard overriden method
        /// </summary>
        /// <param name="uploadedFileName"></param>
        /// <param name="uniqueUploadedFilePath"></param>
        /// <param name="html"></param>
        /// <returns></returns>
        bool IAnalysisPlugIn.Import(string uploadedFileName, string uniqueUploadedFilePath, out string html)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("<div>");
            AddDetail(sb, "uploadedFileName", uploadedFileName);
            AddDetail(sb, "uniqueUploadedFilePath", uniqueUploadedFilePath);            
            sb.Append("</div>");

            html = sb.ToString();

            return true;

        }

        bool IAnalysisPlugIn.BuildHtmlReport(string filePathOutput, string htmlHeaderAdditions)
        {
            StringBuilder sb = new StringBuilder();
            var ud = AssayRunDetails.Assay.UserData.RawData;

            AddDetail(sb, "RawDataToImportFilePath", ud.RawDataFilePath);
            // Path.Combine returns RawDataFilePath alone when it is already rooted.
            string rawDataFilePathFull = Path.Combine(AssayRunDetails.System.Root, ud.RawDataFilePath);
            AddDetail(sb, "RawDataFilePathFull ", rawDataFilePathFull);
            AddDetail(sb, "UploadedFilePath", ud.Contents.UploadedFilePath);
            AddDetail(sb, "NumPlates", ud.NumPlates.ToString());
            AddDetail(sb, "IsGridMode", ud.IsGridMode.ToString());


           // File.Exists returns false, without throwing, for a missing file and also for an
           // unreadable or malformed path.
           bool exists = File.Exists(rawDataFilePathFull);
            AddDetail(sb, "rawDataFilePathFull Exists on this instance", exists.ToString());

            QuavaRia.FileHelpers.CreateFileFromString(sb.ToString(), filePathOutput, Encoding.UTF8);
            return true;
        }

        private void AddDetail(StringBuilder sb, string name, string value)
        {
           // Values are HTML-encoded so that paths containing characters such as < or & show as
           // text; the labels are not encoded.
           sb.AppendFormat("<p>{0}: {1}</p>", name, WebUtility.HtmlEncode(value));
        }

       
    }
}
