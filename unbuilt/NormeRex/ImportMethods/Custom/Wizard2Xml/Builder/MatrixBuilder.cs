/*
 * Collects, through chained calls, which matrices a Wizard2Xml import should produce, then hands
 * the selection to Result. Per-isotope numeric names go to one list and per-isotope string names
 * to another. Per-measurement names and the spectrum go to a third list, and the per-measurement
 * string ones are also marked in a fourth so Result can route them. Call the Add methods first,
 * then Build; repeating an Add adds the name again, and Result then builds that matrix twice.
 */
using System.Collections.Generic;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Model;
using NormeRex.ImportMethods.Custom.Wizard2Xml.Parser;

namespace NormeRex.ImportMethods.Custom.Wizard2Xml.Builder
{
    public class MatrixBuilder
    {
        /// <summary>
        /// These names match MeasurementIsotope properties. Result passes them to the parser
        /// together with an isotope name and also uses them as matrix names, so changing a string
        /// changes both the lookup and the label.
        /// </summary>
        private const string CountsMatrixPropertyName = "Counts";
        private const string CpmMatrixPropertyName = "CPM";
        private const string DPMMatrixPropertyName = "DPM";
        private const string EfficiencyMatrixPropertyName = "Efficiency";
        private const string ErrorCpmPercentMatrixPropertyName = "ErrorCpmPercent";
        private const string InfoFlagMatrixPropertyName = "InfoFlag";
        private const string DiagnosticInfoMatrixPropertyName = "DiagnosticInfo";

        /// <summary>
        /// Internal so that Result can compare against SpectrumChannelCountsMatrixName. The other
        /// names match Measurement or MeasurementSpectrumChannelCounts properties; they are handed
        /// to the parser's string measurement lookup and become matrix names.
        /// </summary>
        internal const string SpectrumChannelCountsMatrixName = "SpectrumChannelCounts";
        internal const string IDMatrixName = "ID";
        internal const string RackMatrixName = "Rack";
        internal const string RackSizeMatrixName = "RackSize";
        internal const string SamplePositionInRackMatrixName = "SamplePositionInRack";
        internal const string RepeatMatrixName = "Repeat";
        internal const string DetectorMatrixName = "Detector";
        internal const string IsHolderDetectedMatrixName = "IsHolderDetected";
        internal const string DeadTimePercentMatrixName = "DeadTimePercent";
        internal const string SampleBarCodeMatrixName = "SampleBarCode";
        internal const string AllChannelCountsMatrixName = "AllChannelCounts";
        internal const string LastChannelCountsMatrixName = "LastChannelCounts";
        internal const string StartTimeMatrixName = "StartTime";
        internal const string SampleCountTimeSecsMatrixName = "SampleCountTimeSecs";
        internal const string NumberOfChannelsMatrixName = "NumberOfChannels";
        internal const string KevEnergyPerChannelMatrixName = "KevEnergyPerChannel";

        /// <summary>
        /// Each list keeps insertion order, which Result reproduces in the order of built matrices
        /// and their Ids. _customMatrix holds the per-measurement names and the spectrum name, and
        /// _isStringMeasurementMatrix holds the subset that Result reads as strings.
        /// </summary>
        readonly List<string> _doublePropertyNames = new List<string>();
        readonly List<string> _stringPropertyNames = new List<string>();
        readonly List<string> _customMatrix        = new List<string>();
        readonly List<string> _isStringMeasurementMatrix = new List<string>();

        public MatrixBuilder AddCountsMatrix()
        {
            return AddDoubleMatrix(CountsMatrixPropertyName);
        }

        public MatrixBuilder AddCpmMatrix()
        {
            return AddDoubleMatrix(CpmMatrixPropertyName);
        }

        public MatrixBuilder AddDPMMatrix()
        {
            return AddDoubleMatrix(DPMMatrixPropertyName);
        }

        public MatrixBuilder AddEfficiencyMatrix()
        {
            return AddDoubleMatrix(EfficiencyMatrixPropertyName);
        }

        public MatrixBuilder AddErrorCpmPercentMatrix()
        {
            return AddDoubleMatrix(ErrorCpmPercentMatrixPropertyName);
        }

        /// <summary>
        /// InfoFlag and DiagnosticInfo are per-isotope strings, so they go to the string list and
        /// Result builds one matrix for each isotope, not one for the whole run.
        /// </summary>
        public MatrixBuilder AddInfoFlagFieldData()
        {
            return AddStringMatrix(InfoFlagMatrixPropertyName);
        }

        public MatrixBuilder AddDiagnosticInfoFieldData()
        {
            return AddStringMatrix(DiagnosticInfoMatrixPropertyName);
        }

        /// <summary>
        /// Every per-measurement field method registers the name twice: in
        /// _isStringMeasurementMatrix so Result asks the parser for a string matrix, and in
        /// _customMatrix, the list Result iterates. Leaving out either step drops the matrix.
        /// </summary>
        public MatrixBuilder AddIDFieldData()
        {
            _isStringMeasurementMatrix.Add(IDMatrixName);
            return AddCustomMatrix(IDMatrixName);
        }

        public MatrixBuilder AddRackFieldData()
        {
            _isStringMeasurementMatrix.Add(RackMatrixName);
            return AddCustomMatrix(RackMatrixName);
        }

        public MatrixBuilder AddRackSizeFieldData()
        {
            _isStringMeasurementMatrix.Add(RackSizeMatrixName);
            return AddCustomMatrix(RackSizeMatrixName);
        }

        public MatrixBuilder AddSamplePositionInRackFieldData()
        {
            _isStringMeasurementMatrix.Add(SamplePositionInRackMatrixName);
            return AddCustomMatrix(SamplePositionInRackMatrixName);
        }

        public MatrixBuilder AddRepeatFieldData()
        {
            _isStringMeasurementMatrix.Add(RepeatMatrixName);
            return AddCustomMatrix(RepeatMatrixName);
        }

        public MatrixBuilder AddDetectorFieldData()
        {
            _isStringMeasurementMatrix.Add(DetectorMatrixName);
            return AddCustomMatrix(DetectorMatrixName);
        }

        public MatrixBuilder AddIsHolderDetectedFieldData()
        {
            _isStringMeasurementMatrix.Add(IsHolderDetectedMatrixName);
            return AddCustomMatrix(IsHolderDetectedMatrixName);
        }

        public MatrixBuilder AddDeadTimePercentFieldData()
        {
            _isStringMeasurementMatrix.Add(DeadTimePercentMatrixName);
            return AddCustomMatrix(DeadTimePercentMatrixName);
        }

        public MatrixBuilder AddSampleBarCodeFieldData()
        {
            _isStringMeasurementMatrix.Add(SampleBarCodeMatrixName);
            return AddCustomMatrix(SampleBarCodeMatrixName);
        }

        public MatrixBuilder AddAllChannelCountsFieldData()
        {
            _isStringMeasurementMatrix.Add(AllChannelCountsMatrixName);
            return AddCustomMatrix(AllChannelCountsMatrixName);
        }

        public MatrixBuilder AddLastChannelCountsFieldData()
        {
            _isStringMeasurementMatrix.Add(LastChannelCountsMatrixName);
            return AddCustomMatrix(LastChannelCountsMatrixName);
        }

        public MatrixBuilder AddStartTimeFieldData()
        {
            _isStringMeasurementMatrix.Add(StartTimeMatrixName);
            return AddCustomMatrix(StartTimeMatrixName);
        }

        public MatrixBuilder AddSampleCountTimeSecsFieldData()
        {
            _isStringMeasurementMatrix.Add(SampleCountTimeSecsMatrixName);
            return AddCustomMatrix(SampleCountTimeSecsMatrixName);
        }

        public MatrixBuilder AddNumberOfChannelsFieldData()
        {
            _isStringMeasurementMatrix.Add(NumberOfChannelsMatrixName);
            return AddCustomMatrix(NumberOfChannelsMatrixName);
        }

        public MatrixBuilder AddKevEnergyPerChannelFieldData()
        {
            _isStringMeasurementMatrix.Add(KevEnergyPerChannelMatrixName);
            return AddCustomMatrix(KevEnergyPerChannelMatrixName);
        }

        /// <summary>
        /// This name goes only into _customMatrix. Result recognises it itself and requests a
        /// spectral matrix of doubles instead of a string matrix.
        /// </summary>
        public MatrixBuilder AddSpectrumChannelCountsMatrix()
        {
            return AddCustomMatrix(SpectrumChannelCountsMatrixName);
        }

        /// <summary>
        /// Passes the builder's own lists by reference to a new Result and runs its Build, so the
        /// returned Result already holds the parsed matrices. The same builder can produce a Result
        /// for each data set.
        /// </summary>
        public Result Build(WizardMeasurementData data, IDataParser dataParser)
        {
            return new Result(
                data,
                _doublePropertyNames,
                _stringPropertyNames, 
                _customMatrix,
                _isStringMeasurementMatrix,
                dataParser).Build();          
        }

        /// <summary>
        /// The three private Add helpers return this so that selection calls can be chained, e.g.
        /// new MatrixBuilder().AddCpmMatrix().AddRackFieldData().
        /// </summary>
        private MatrixBuilder AddDoubleMatrix(string propName)
        {
            _doublePropertyNames.Add(propName);
            return this;
        }

        private MatrixBuilder AddStringMatrix(string propName)
        {
            _stringPropertyNames.Add(propName);
            return this;
        }

        private MatrixBuilder AddCustomMatrix(string propName)
        {
            _customMatrix.Add(propName);
            return this;
        }
    }
}
