/*
 * Read-side view a report script gets: version, data folder, report, assay details, layout,
 * containers, measurements, raw and calculated matrices, field data, launch arguments, sections
 * and protocol, plus helpers that map ids to indexes and names and read or evaluate values.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using NormeRex.Data.Interfaces;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Data.Roslyn {
    public interface IReportIn {
        Version MADVersion { get; }
        string DataRootFolderPath { get; }
        ReportWrapper Report { get; }
        IAssayDetails AssayDetails { get; }
        ILayoutWrapper Layout { get; }
        Containers<double> Containers { get; }
        SupportedMeasurements Measurements { get; }
        RawMatrix[] Raw { get; }
        MatrixSettings[] Calc { get; }
        List<string> MatrixIds { get; }
        List<string> FieldDataIds { get; }
        FieldContainers FieldData { get; }
        IAnalysisLaunchParameters LaunchArguments { get; }
        ISections Sections { get; }
        IProtocol Protocol { get; }
        int MatrixIndexFromMatrixId(string matrixId);
        int MatrixIndexFromFieldId(string matrixId);
        string GetMatrixName(string matrixId);
        /// <summary>
        /// Container index precedes matrix index here, the reverse of IAssayDetails.GetSampleValue.
        /// </summary>
        string GetSampleValue(SampleInfo sampleInfo,
            int containerIndex, int matrixIndex);
        /// <summary>
        /// Matrix index precedes the optional container number, which is null when omitted.
        /// </summary>
        double Evaluate(string expression, int matrixIndex,
            int? uContainerNum = null);
    }
}
