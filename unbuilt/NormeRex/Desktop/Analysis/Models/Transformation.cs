/*
 * Defines data holders for transformation parameters and the configuration around them.
 * ParamEntryDetails and ParamTableDetails both implement ITransformParameterHeader.
 * ParamTableDetails embeds a ParamTableSequence through its Sequence property, and
 * ConfigParameters carries a list of LayoutRawData items. ParamEntryDetails is filled only by its
 * constructor, while the other classes are mutable property bags. None of them validates or
 * computes anything.
 */
using System;
using System.Collections.Generic;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Analysis.Models
{
    #region ParamEntryDetails
    public class ParamEntryDetails : ITransformParameterHeader
    {
        /// <summary>
        /// Copies each argument straight to its property without checks, so null strings pass
        /// through unchanged.
        /// </summary>
        public ParamEntryDetails(string id, string nameTitle, byte? transNum, double data, bool isReadOnly, string mtaXPath)
        {
            Id = id;
            NameTitle = nameTitle;
            TransNum = transNum;
            Data = data;
            IsReadOnly = isReadOnly;
            MtaXPath = mtaXPath;
        }

        public string Id { get; private set; }
        public string NameTitle { get; private set; }
        public byte? TransNum { get; private set; }
        public double Data { get; private set; }
        public Boolean IsReadOnly { get; private set; }
        public string MtaXPath { get; private set; }
    }
    #endregion

    #region ParamTableSequence
    /// <summary>
    /// Stores sequence values only; nothing here combines them, so their meaning rests on the code
    /// that reads them.
    /// </summary>
    public class ParamTableSequence
    {
        public string NameBase { get; set; }
        public double DataBase { get; set; }
        public double Factor { get; set; }
        public double Increment { get; set; }
        public int LayoutAssociatedTypeId { get; set; }
        public double Divisor { get; set; }
    }
    #endregion

    #region ParamTableDetails
    public class ParamTableDetails : ITransformParameterHeader
    {
        public string Id { get; set; }
        public byte? TransNum { get; set; }
        public int NumRows { get; set; }
        public string NameTitle { get; set; }
        public string DataTitle { get; set; }
        public string NameBase { get; set; }
        /// <summary>
        /// Nullable, so a table with no data type stays null, unlike Mode in ParamLayoutDetails.
        /// </summary>
        public assaySectionParamTableDataType? DataType { get; set; }
        public int SeriesRepeatDefault { get; set; }
        public string Names { get; set; }
        public string Data { get; set; }
        /// <summary>
        /// Defaults to null until a caller assigns a sequence, so readers must check before using
        /// it.
        /// </summary>
        public ParamTableSequence Sequence { get; set; }
        public Boolean IsReadOnly { get; set; }
        public LayoutRowCountMeaning RowCountMeaning { get; set; }
        public string MtaXPath { get; set; }
        public Boolean AutoResolveSequence { get; set; }
    }
    #endregion

    #region ConfigParameters
    public class ConfigParameters
    {
        public string Name { get; set; }
        public string ContainerName { get; set; }
        public bool IsMultipleContainerModeAllowed { get; set; }
        public assayLayouts LayoutDetails { get; set; }
        public string PluginClass { get; set; }
        public string PluginAssembly { get; set; }
        public bool IsAnalysisChartAllowed { get; set; }
        public string DefaultRawData { get; set; }
        /// <summary>
        /// Not initialized here, so the list is null until a caller assigns one.
        /// </summary>
        public List<Models.LayoutRawData> LayoutRawDataCollection { get; set; }
        public bool RackMode { get; set; }
        public bool CanSaveProtocol { get; set; }
        public assayPdfReportingEngine PdfReportingEngine { get; set; }
    }
    #endregion
}
