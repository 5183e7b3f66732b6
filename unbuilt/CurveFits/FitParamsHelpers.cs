/*
 * Extension methods on FitParams turn its numeric ReportType into a file extension and a save
 * format. Codes 1 to 4 map to xlsx, xls, pdf and pptx in both switches, so the two must stay in
 * step.
 */
using System;
using NormeRex.ReportXmlConversion;

namespace CurveFits
{
    public static class FitParamsHelpers
    {
        public static string ReportFileNameExtension(this FitParams fitParams)
        {
            switch (fitParams.ReportType)
            {
                case 1: return "xlsx";
                case 2: return "xls";
                case 3: return "pdf";
                case 4: return "pptx";
                // Unknown codes throw NotImplementedException here but ArgumentException in
                // FileSaveFormat.
                default:
                    throw new NotImplementedException();
            }
        }

        public static FileSaveFormat FileSaveFormat(this FitParams fitParams)
        {
            switch (fitParams.ReportType)
            {
                case 1: return NormeRex.ReportXmlConversion.FileSaveFormat.Excel2007;
                case 2: return NormeRex.ReportXmlConversion.FileSaveFormat.Excel97;
                case 3: return NormeRex.ReportXmlConversion.FileSaveFormat.Pdf;
                case 4: return NormeRex.ReportXmlConversion.FileSaveFormat.Pptx;
                default:
                    throw new ArgumentException("fitParams");
            }
        }
    }
}
