using System.Collections.Generic;
using AssayPlugIns.Analysis;
using AssayRun;

namespace AssayPlugIns.ReportElements
{
    /// <summary>
    /// What the fit data table (<see cref="FitDataTable.CreateFitDataTable"/>) is built from, in the order
    /// MantaFitPlugInBase.CreateFitDataTable hands it over.
    /// </summary>
    public class CreateFitDataTableParams
    {
        public CreateFitDataTableParams(MantaFitResult mantaFitResult,
            IEnumerable<ResultEndpointGroup> calibratorRawResults, IEnumerable<ResultEndpointGroup> calibratorNormalisedData,
            string id, bool floatTable,
            string concUnitsXAxis, bool concUnitsOnNewLine,
            string concUnitsBackFit, string rawText, string curveFitInputText, bool blankCorrectionApplied, string wellsText, string textStandardError,
            string calibratorTypeName, string calibratorTypeColour, string concentrationText,
            int numCalibrators, int layoutWidth,
            List<IEnumerable<string>> positionsForEachRow, bool includerDilutionFactorsColumn,
            bool includeRaw, bool includeRawAverage, bool includeRawPcv, bool includeNormalised, bool includeNormalisedAverage,
            bool rawAndNormalisedButFitToRaw,
            bool includeStandardError, bool includeBackFit, bool includeBackFitAverage, bool includeBackFitPcv,
            string backfitText, bool includeRecovery, bool includeRecoveryAverage, NumberFormattingOptions numberFormattingOptionsForPcv,
            string targetSheetName, ReportResults.Orientation replicateOrienatation, ReportResults.SeparatorStyle groupSeparatorStyle)
        {
            MantaFitResult = mantaFitResult;
            CalibratorRawResults = calibratorRawResults;
            CalibratorNormalisedData = calibratorNormalisedData;
            Id = id;
            FloatTable = floatTable;
            ConcUnitsXAxis = concUnitsXAxis;
            ConcUnitsOnNewLine = concUnitsOnNewLine;
            ConcUnitsBackFit = concUnitsBackFit;
            RawText = rawText;
            CurveFitInputText = curveFitInputText;
            CurveFitInputTextForAverage = curveFitInputText;
            WellsText = wellsText;
            // The wells column of the rows goes with its header (written when there is a wells text).
            IncludeWellColumn = !string.IsNullOrEmpty(wellsText);
            TextStandardError = textStandardError;
            CalibratorTypeName = calibratorTypeName;
            CalibratorTypeColour = calibratorTypeColour;
            ConcentrationText = concentrationText;
            NumCalibrators = numCalibrators;
            PositionsForEachRow = positionsForEachRow;
            IncluderDilutionFactorsColumn = includerDilutionFactorsColumn;
            IncludeRaw = includeRaw;
            IncludeRawAverage = includeRawAverage;
            IncludeRawPcv = includeRawPcv;
            IncludeNormalised = includeNormalised;
            IncludeNormalisedAverage = includeNormalisedAverage;
            RawAndNormalisedButFitToRaw = rawAndNormalisedButFitToRaw;
            IncludeStandardError = includeStandardError;
            IncludeBackFit = includeBackFit;
            IncludeBackFitAverage = includeBackFitAverage;
            IncludeBackFitPcv = includeBackFitPcv;
            BackfitText = backfitText;
            IncludeRecovery = includeRecovery;
            IncludeRecoveryAverage = includeRecoveryAverage;
            NumberFormattingOptionsForPcv = numberFormattingOptionsForPcv;
            TargetSheetName = targetSheetName;
            ReplicateOrienatation = replicateOrienatation;
            GroupSeparatorStyle = groupSeparatorStyle;
        }

        public MantaFitResult MantaFitResult { get; }
        public IEnumerable<ResultEndpointGroup> CalibratorRawResults { get; }
        public IEnumerable<ResultEndpointGroup> CalibratorNormalisedData { get; }
        public string Id { get; }
        public bool FloatTable { get; }
        public string ConcUnitsXAxis { get; }
        public bool ConcUnitsOnNewLine { get; }
        public string ConcUnitsBackFit { get; }
        public string RawText { get; }
        public string CurveFitInputText { get; }
        public string CurveFitInputTextForAverage { get; }
        public string WellsText { get; }
        public bool IncludeWellColumn { get; }
        public string TextStandardError { get; }
        public string CalibratorTypeName { get; }
        public string CalibratorTypeColour { get; }
        public string ConcentrationText { get; }
        public int NumCalibrators { get; }
        public List<IEnumerable<string>> PositionsForEachRow { get; }
        public bool IncluderDilutionFactorsColumn { get; }
        public bool IncludeRaw { get; }
        public bool IncludeRawAverage { get; }
        public bool IncludeRawPcv { get; }
        public bool IncludeNormalised { get; }
        public bool IncludeNormalisedAverage { get; }
        public bool RawAndNormalisedButFitToRaw { get; }
        public bool IncludeStandardError { get; }
        public bool IncludeBackFit { get; }
        public bool IncludeBackFitAverage { get; }
        public bool IncludeBackFitPcv { get; }
        public string BackfitText { get; }
        public bool IncludeRecovery { get; }
        public bool IncludeRecoveryAverage { get; }
        public NumberFormattingOptions NumberFormattingOptionsForPcv { get; }
        public string TargetSheetName { get; }
        public ReportResults.Orientation ReplicateOrienatation { get; }
        public ReportResults.SeparatorStyle GroupSeparatorStyle { get; }
    }
}
