/*
 * Extends HtmlConversionOptions with two settings: a PDF protection flag that defaults to false
 * and a built-images folder path that defaults to null. All other options come unchanged from the
 * base class.
 */
using System.Net.Mail;
using System.Web;
using System.Xml.XPath;
using System.Windows;
using System.Windows.Interop;
using System.Drawing.Text;
using MIMPORTSLib;
using MATRIXDATALib;
using MASSDATALib;
using XmlToExcel;
using HtmlConversion;
using QuavaRia;

namespace Manta2Integration
{
    // Subclass Manta2ReportConversionOptions to (hopefully) postpone the nominal values assigned to our options until they are instantiated.
    public class Manta2ReportConversionOptions : HtmlConversionOptions
    {
        bool bProtectPdf = false;
        string strBuildImagesFolder = null;
        public bool ProtectPdf
        {
            get { return this.bProtectPdf; }
            set { this.bProtectPdf = value; }
        }
        public string BuiltImagesFolder
        {
            get { return this.strBuildImagesFolder; }
            set { this.strBuildImagesFolder = value; }
        }

    }



}
