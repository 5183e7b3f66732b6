/*
 * Holds the titre results for one sample group: its name and type id, well positions, input
 * measurements, calculated concentrations, per-entry titres, their average and the input dilution.
 * Every value is set once in the constructor and exposed through read-only getters, with no
 * computation.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Generic;

namespace NormeRex.AnalysisPlugins.Pla
{
    internal class SampleGroupTitreResults
    {
        private readonly string _sampleName;
        private readonly IEnumerable<string> _positions;
        private readonly IEnumerable<double> _inputMeasurements;
        private readonly IEnumerable<double> _calculatedConc;
        private readonly IEnumerable<double> _titre;
        private readonly double _titreAverage;
        private readonly double _inputDilution;
        private readonly int _sampleTypeId;
        
        /// <summary>
        /// Stores each sequence reference exactly as passed, without copying or enumerating it. A
        /// lazy or mutable source is therefore seen through the getters in whatever state it has
        /// when read.
        /// </summary>
        public SampleGroupTitreResults(string sampleName, IEnumerable<string> positions, IEnumerable<double> inputMeasurements,
                                 IEnumerable<double> calculatedConc, IEnumerable<double> titre, double titreAverage, double inputDilution, int sampleTypeId)
        {
            _sampleName = sampleName;
            _positions = positions;
            _inputMeasurements = inputMeasurements;
            _calculatedConc = calculatedConc;
            _titre = titre;
            _titreAverage = titreAverage;
            _inputDilution = inputDilution;
            _sampleTypeId = sampleTypeId;
        }

        public string SampleName
        {
            get { return _sampleName; }
        }

        public IEnumerable<string> Positions
        {
            get { return _positions; }
        }

        public IEnumerable<double> InputMeasurements
        {
            get { return _inputMeasurements; }
        }

        public IEnumerable<double> CalculatedConc
        {
            get { return _calculatedConc; }
        }

        public IEnumerable<double> Titre
        {
            get { return _titre; }
        }

        public double TitreAverage
        {
            get { return _titreAverage; }
        }

        public double InputDilution
        {
            get { return _inputDilution; }
        }

        public int SampleTypeId
        {
            get { return _sampleTypeId; }
        }
    }
}
