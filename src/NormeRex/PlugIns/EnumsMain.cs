/*
 * Declares three enums kept for legacy analysis plug-ins: number formatting modes, report output
 * formats, and the categories of files users upload or the system stores.
 */
using System;

namespace NormeRex.PlugIns
{
    [Obsolete("Used in legacy Analysis Plugins")]
    public enum NumFormattingType
    {
        None = 0x0,
        DecimalPlaces = 0x1,
        SigFigs = 0x2,
        Exponent = 0x3
    }

    [Obsolete("Used in legacy Analysis Plugins")]
    public enum ReportFormat
    {
        /// <summary>
        /// These values are implicit and start at zero, so Mht is 0 and Xlsx is 7; inserting a
        /// member here shifts the value of every member after it.
        /// </summary>
        Mht,
        Pdf,
        Xps,
        Txt,
        Xls,
        Doc,
        Htm,
        Xlsx,
        // the legacy software's report built to be embedded in a page (AnalysisPlugInBase's Manta report path)
        ReportFormatEmbedded
    }

    [Obsolete("Used in legacy Analysis Plugins")]
    public enum UserFileTypes
    {
        ImportSearchFileUpload = 0x0,
        AssayFileUpload = 0x1,
        AssayGridUpload = 0x2,
        Report = 0x3,
        ReportThumbnail = 0x4,
        AssayRunDetails = 0x5,
        AssayResultsXml = 0x6,
        AssayReportXml = 0x7,
        ExcelExport = 0x8
    }
}
