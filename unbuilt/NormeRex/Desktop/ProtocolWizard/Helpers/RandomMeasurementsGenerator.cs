/*
 * Produces randomized readings for every container and measurement matrix configured in the
 * wizard's builder, plus per-container field data. GenerateRandomData resets the kinetics time
 * counter, then builds one matrix per configured measurement for each container, choosing the
 * normal, kinetics or flash shape from the matrix type. Values come from a range derived from the
 * context's example measurements, or from the technology's Min and Max when there are none.
 * Calibrator readings follow a four-parameter logistic curve over a geometric series of
 * concentrations. Per-(container, matrix) example dictionaries are copied once in the constructor
 * and grow as calibrators and normalizers are generated, so later containers that share a curve
 * reuse those values with small variation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Common;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

using NormeRex.Data.Layout;
using NormeRex.Data.Helpers;

namespace NormeRex.Desktop.ProtocolWizard.Helpers
{
    public class RandomMeasurementsGenerator
    {
        #region Constructors

        /// <summary>
        /// Captures the context and precomputes the value range, the per-key example dictionaries
        /// and the calibrator group count used by every later generation call.
        /// </summary>
        public RandomMeasurementsGenerator(ProtocolWizardContext context)
        {
            _context = context;

            _isRack = _context.Builder.Layout is RackLayout;

            // With no example measurements both bounds stay null, and GetMatrix then falls back to
            // the technology's own range.
            var min = _context.ExampleMeasurements?.Min((m) => m.Value);
            var max = _context.ExampleMeasurements?.Max((m) => m.Value);

            // Widens the example span by 10% on each side, e.g. examples between 100 and 1000 give
            // a range of 90 to 1100.
            _firstValueMin = min * 0.9;
            _firstValueMax = max * 1.1;
            _measurements = GetMeasurements(_context.ExampleMeasurements ?? new Dictionary<SampleInfo, double>());
            _calibratorGroupsCount = _layout.GetTotalSampleGroupCount(InherentType.Calibrator, context.Builder.UsePlexContainers);
        }

        /// <summary>
        /// Kinetics time counter; kept as decimal so repeated 0.1 steps add exactly, and converted
        /// to double only when a timestamp is handed out.
        /// </summary>
        decimal _counter = 0.0m;
        
        #endregion
        #region Fields

        private const decimal TimespanStep = 0.1m;

        private readonly ProtocolWizardContext _context;

        private readonly double? _firstValueMin;

        private readonly double? _firstValueMax;
        
        /// <summary>
        /// One generator shared by all instances and all static helpers, so every random value in
        /// this class comes from the same sequence.
        /// </summary>
        static readonly Random _Random = new Random();

        /// <summary>
        /// Keyed by (container index, matrix index); each entry is its own dictionary, so samples
        /// added while generating one key do not appear under another.
        /// </summary>
        private readonly Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> _measurements;

        private readonly int _calibratorGroupsCount;

        #endregion
        private readonly bool _isRack;

        #region Properties

        /// <summary>
        /// Re-evaluated through ToLayout on every access, not cached.
        /// </summary>
        private Layout _layout => _context.Builder.Layout.ToLayout();

        private Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> ExampleMeasurements => _measurements;

        /// <summary>
        /// Number of positions visited per container, e.g. an 8 by 12 plate gives 96.
        /// </summary>
        private int TotalNumberOfPositions => _context.Builder.Layout.Height*_context.Builder.Layout.Width;

        private int CalibratorGroupCount => _calibratorGroupsCount;

        #endregion

        /// <summary>
        /// Builds one copy of the input per pair from GetTuples, over container indexes 0 through
        /// Containers.Count inclusive and over the indexes of Normal matrices only.
        /// </summary>
        private Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> GetMeasurements(
            Dictionary<SampleInfo, double> input)
        {
            if (input == null) return null;
            return Enumerable
                .Range(0, _layout.Containers.Count + 1)
                .SelectMany(GetTuples)
                .ToDictionary(
                    t => t,
                    t => input
                        .ToDictionary(
                            kvp => kvp.Key,
                            kvp => kvp.Value));
        }

        #region generate data

        /// <summary>
        /// Entry point for generated readings. Resetting the counter first makes kinetics
        /// timestamps start at 0 for each generation.
        /// </summary>
        public Containers<double> GenerateRandomData()
        {
            ResetCounter();

            // Plex mode always produces two containers, whatever the layout's container count.
            var containersCount = _context.Builder.UsePlexContainers ? 2 : _layout.Containers.Count;
            var containers = Enumerable.Range(0, containersCount).Select(GenerateContainer);

            // A matrix without a name is labelled by its Id.
            var matrixNames = _context.Builder.Matrices.Select(m => string.IsNullOrEmpty(m.Name) ? m.Id : m.Name).ToList();

            return new Containers<double>(containers, matrixNames);
        }

        /// <summary>
        /// The matrix index here is the position in Builder.Measurements, and GetNormalMatrix uses
        /// it in its example lookup key.
        /// </summary>
        private IEnumerable<IMatrix<double>> GetMatrices(int containerIndex)
        {
            return _context.Builder.Measurements.Select(
                (matrix, matrixIndex) => GetMatrix(
                    matrix.Matrix,
                    containerIndex,
                    matrixIndex,
                    matrix.Technology
                ));
        }

        private IMatrix<double> GetMatrix(
            assayMatrix matrix,
            int containerIndex,
            int matrixIndex,
            ProtocolWizardSettingsTechnology technology)
        {
            // Example-derived bounds take precedence, and each bound falls back to the technology
            // value independently.
            var whiteCloudLumResultRange =
                new ValueRange(
                    _firstValueMin ?? technology.Min,
                    _firstValueMax ?? technology.Max);

            switch (matrix.Type)
            {
                case assayMatrixType.Normal:
                {
                    return GetNormalMatrix(containerIndex, matrixIndex, whiteCloudLumResultRange);
                }
                case assayMatrixType.Kinetics:
                {
                    // A kinetics matrix is treated as time-based when no X-axis type is specified
                    // or when it is Time.
                    var isKineticsX = !matrix.XAxisTypeSpecified ||
                                      matrix.XAxisType == assayMatrixXAxisType.Time;
                    var res = GetKineticsMatrix(containerIndex, whiteCloudLumResultRange, isKineticsX);
                    return res;
                }
                case assayMatrixType.Flash:
                {
                    return GetFlashMatrix(containerIndex, whiteCloudLumResultRange);
                }
                default:
                    // Any other matrix type stops generation with NotSupportedException.
                    throw new NotSupportedException($"The {matrix.Type} matrix type is not currently supported.");
            }
        }

        /// <summary>
        /// Produces one value per position. Unused positions give 0, but on a rack the walk stops
        /// at the first unused position, leaving the result shorter.
        /// </summary>
        private IMatrix<double> GetNormalMatrix(
            int containerIndex,
            int matrixIndex,
            ValueRange whiteCloudLumResultRange)
        {
            var container = _layout.GetCorrespondingContainer(containerIndex);
            var res1 = new List<double>();
            var measurements = new Dictionary<SampleInfo, double>();

            var measurementGenerator =
                CalibratorValueGenerator.Create(
                    _context,
                    CalibratorGroupCount,
                    whiteCloudLumResultRange);

            // Containers that name a curve container share that container's example dictionary;
            // others use container 0.
            var key = Tuple.Create(container.UseCurveContainer ?? 0, matrixIndex);
            // This is the shared dictionary held in _measurements, not a copy, so the additions
            // below persist for later containers and later GenerateRandomData calls.
            var curveKeysToValues = ExampleMeasurements[key];
            var totalCounter = 0;
            while (totalCounter < TotalNumberOfPositions)
            {
                var sample = container.Positions[totalCounter];
                double current;
                if (!sample.IsUsed)
                {
                    if (_isRack)
                    {
                        break;
                    }
                    current = 0;
                }
                else if (measurements.ContainsKey(sample))
                {
                    var prev = measurements[sample];
                    current = GenerateNextCurrent(prev);
                }
                else if (curveKeysToValues.ContainsKey(sample))
                {
                    var exampleMeasurement = curveKeysToValues[sample];
                    // Container 0 reuses the example value unchanged, while later containers vary
                    // it by up to 5%.
                    if (containerIndex > 0)
                    {
                        exampleMeasurement = GenerateNextCurrent(exampleMeasurement);
                    }
                    current = measurements[sample] = exampleMeasurement;
                }
                else
                {
                    current = measurements[sample] = GetMeasurementValue(
                        sample, 
                        whiteCloudLumResultRange, 
                        measurementGenerator);

                    // Only calibrator or normalizer samples are recorded as curve examples, so
                    // other sample types are regenerated freshly in each container.
                    if (_layout.GetSampleType(sample).GetSampleTypeInherentTypeOrDefault().IsCalibratorOrNormalizer())
                    {
                        curveKeysToValues.Add(sample, current);
                    }
                }

                res1.Add(current);

                totalCounter++;
            }

            var containers = ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(res1);
            return containers[0][0];
        }

        /// <summary>
        /// Each new sample gets ten points along a random line, with value = slope × i + intercept
        /// for i from 1 to 10, each varied by up to 10%. For example, slope 2 and intercept 100
        /// give base values from 102 up to 120.
        /// </summary>
        private IMatrix<double> GetKineticsMatrix(
            int containerIndex,
            ValueRange whiteCloudLumResultRange,
            bool isKineticsX)
        {
            var containerGenerator = _layout.GetCorrespondingContainer(containerIndex);
            var resultGenerator = new List<List<Tuple<double, double>>>();
            var measurements = new Dictionary<SampleInfo, List<Tuple<double, double>>>();

            var totalCounter = 0;
            while (totalCounter < TotalNumberOfPositions)
            {
                List<Tuple<double, double>> tuples;
                var sample = containerGenerator.Positions[totalCounter];
                if (!sample.IsUsed)
                {
                    if (_isRack)
                    {
                        break;
                    }
                    tuples = new List<Tuple<double, double>>();
                }
                else if (measurements.ContainsKey(sample))
                {
                    var prev = measurements[sample];
                    // Repeats get fresh timestamps from the running counter and values varied by
                    // up to 10% from the first occurrence.
                    tuples = GorGetFlashTuple(prev, true);
                }
                else
                {
                    tuples = new List<Tuple<double, double>>();
                    double measurement, delta;
                    GenerateKineticsCoefficients(
                        sample,
                        whiteCloudLumResultRange,
                        out measurement,
                        out delta);

                    for (var i = 1; i <= 10; i++)
                    {
                        var item2 = GenerateNextKineticsCurrent(measurement * i + delta);
                        // Timestamps advance 0.1 per point across all samples and matrices since
                        // the last reset, so the first new sample gets 0.0–0.9 and the next gets
                        // 1.0–1.9.
                        tuples.Add(Tuple.Create(NextTimespanForKineticsMatrix(), item2));
                    }
                    measurements[sample] = tuples;
                }

                resultGenerator.Add(tuples);
                totalCounter++;
            }

            // For a time-based X axis the timestamps are dropped and only the values are kept as
            // multi-point data. Otherwise the (time, value) pairs are passed on as kinetics data.
            if (isKineticsX)
            {
                return ContainersFactory
                    .CreateSingleContainerSingleMatrixMultiPoints(
                        resultGenerator
                            .Select(
                                tuples =>
                                    tuples
                                        .Select(
                                            t => t.Item2)))[0][0];
            }
            return ContainersFactory.CreateSingleContainerSingleMatrixKinetics(resultGenerator
            ).First().First();
        }

        /// <summary>
        /// Builds a nine-point Gaussian peak per sample, at wavelengths 300 to 700 in steps of 50,
        /// centred at 500 with a random width of 50 to 99.
        /// </summary>
        private IMatrix<double> GetFlashMatrix(
            int containerIndex,
            ValueRange whiteCloudLumResultRange)
        {
            var containerGenerator = _layout.GetCorrespondingContainer(containerIndex);
            var resultGenerator = new List<List<Tuple<double, double>>>();

            var measurementGenerator =
                CalibratorValueGenerator.Create(
                    _context,
                    CalibratorGroupCount,
                    whiteCloudLumResultRange);

            var measurements = new Dictionary<SampleInfo, List<Tuple<double, double>>>();

            var totalCounter = 0;
            while (totalCounter < TotalNumberOfPositions)
            {
                List<Tuple<double, double>> tuples;
                var sample = containerGenerator.Positions[totalCounter];
                if (!sample.IsUsed)
                {
                    if (_isRack)
                    {
                        break;
                    }
                    tuples = new List<Tuple<double, double>>();
                }
                else if (measurements.ContainsKey(sample))
                {
                    var prev = measurements[sample];
                    tuples = GorGetFlashTuple(prev, false);
                }
                else
                {
                    // The sample's normal measurement value becomes the peak height.
                    var backgroundMeasurement = GetMeasurementValue(
                        sample, 
                        whiteCloudLumResultRange,
                        measurementGenerator);
                    var initialKinaticsValue = 500d;
                    var backgroundCurveRate = Percent(50, 99);
                    tuples = new List<Tuple<double, double>>();
                    for (var x = 300; x <= 700; x += 50)
                    {

                        var result = Flash(backgroundMeasurement, initialKinaticsValue, backgroundCurveRate, x);
                        tuples.Add(Tuple.Create((double) x, result));
                    }
                    measurements[sample] = tuples;
                }

                resultGenerator.Add(tuples);
                totalCounter++;
            }


            return ContainersFactory
                .CreateSingleContainerSingleMatrixKinetics(resultGenerator
                ).First().First();
        }

        /// <summary>
        /// Gaussian curve i0·exp(−(x−i1)²/(2λ²)). For example, i0 = 1000, i1 = 500, λ = 50 at x =
        /// 400 gives 1000·e⁻² ≈ 135.3, and at x = 500 it gives the full 1000.
        /// </summary>
        private double Flash(double i0, double i1, double lambda, double x)
        {
            return i0*Math.Exp(-Math.Pow(x - i1, 2)/2/Math.Pow(lambda, 2));
        }

        /// <summary>
        /// Copies a previous point list with each value varied by up to 10%, keeping the old X
        /// values or drawing new ones from the kinetics counter.
        /// </summary>
        private List<Tuple<double, double>> GorGetFlashTuple(IEnumerable<Tuple<double, double>> prev, bool useNextTimespan)
        {
            return prev
                .Select(
                    t => Tuple
                        .Create(useNextTimespan ? NextTimespanForKineticsMatrix() : t.Item1, GenerateNextKineticsCurrent(t.Item2)))
                .ToList();
        }

        /// <summary>
        /// Picks a slope (measurement) and intercept (delta) by inherent sample type. First throws
        /// if no sample type matches the sample's TypeId.
        /// </summary>
        private void GenerateKineticsCoefficients(
            SampleInfo sample,
            ValueRange whiteCloudLumResultRange,
            out double measurement,
            out double delta)
        {
            switch (_layout
                        .SampleTypes
                        .First(s => s.Id == sample.TypeId)
                .GetSampleTypeInherentTypeOrDefault())
            {
                case InherentType.Calibrator:
                {
                    // Passing null makes GetMeasurementValue create a new random calibrator curve
                    // for each calibrator sample.
                    measurement = GetMeasurementValue(sample, whiteCloudLumResultRange, null);
                    delta = Percent(whiteCloudLumResultRange, 0.02, 0.05);
                    break;
                }
                case InherentType.ReagentBlank:
                {
                    // Blanks and non-specific binding stay flat over time, with slope 0.
                    measurement = 0;
                    delta = GetMeasurementValue(sample, whiteCloudLumResultRange, null);
                    break;
                }
                case InherentType.NoSpecificBinding:
                {
                    measurement = 0;
                    delta = Percent(whiteCloudLumResultRange, 0.02, 0.05);
                    break;
                }
                default:
                {
                    // Other sample types get a slope between 0.01 and 10 and an intercept at 5–10%
                    // of the range.
                    measurement = Percent(0.01, 10);
                    delta = Percent(whiteCloudLumResultRange, 0.05, 0.1);
                    break;
                }
            }
        }

        /// <summary>
        /// Returns a single reading for a sample by inherent type. Calibrators use the logistic
        /// curve at their group's concentration, and the other types take a random fraction of the
        /// range.
        /// </summary>
        private double GetMeasurementValue(SampleInfo sample, ValueRange whiteCloudLumResultRange, CalibratorValueGenerator measurementGenerator = null)
        {
            var sampleTypeObj = _layout.SampleTypes.First(s => s.Id == sample.TypeId);

            var type = sampleTypeObj.GetSampleTypeInherentTypeOrDefault();

            switch (type)
            {
                case InherentType.Calibrator:
                {
                    var generator = measurementGenerator ?? CalibratorValueGenerator.Create(_context, CalibratorGroupCount, whiteCloudLumResultRange);

                    // Groups are 1-based, so group 1 maps to concentration index 0.
                    return GetCalibratorValue(sample.Group - 1, generator);
                }
                case InherentType.ReagentBlank:
                {
                    // Reagent blanks are told apart by type name, compared case-insensitively: B0
                    // gets 90–100% of the range, NSB or ZERO gets 2–5%, and any other name gets
                    // 1–100%.
                    var name = sampleTypeObj.Name.ToUpperInvariant();
                    if (name == "B0")
                    {
                        return Percent(whiteCloudLumResultRange, 0.9, 1);
                    }
                    else if (name == "NSB" || name == "ZERO")
                    {
                        return Percent(whiteCloudLumResultRange, 0.02, 0.05);
                    }
                    else
                    {
                        return Percent(whiteCloudLumResultRange, 0.01, 1);
                    }
                }
                case InherentType.NoSpecificBinding:
                {
                    return Percent(whiteCloudLumResultRange, 0, 0.001);
                }
                default:
                {
                    return Percent(whiteCloudLumResultRange, 0, 1);
                }
            }
        }
        
        /// <summary>
        /// Concentration is First × Multiplier^index, with defaults 0.125 and 0.25, e.g. index 0
        /// gives 0.125 and index 2 gives 0.0078125. That concentration is then fed to the logistic
        /// curve.
        /// </summary>
        private double GetCalibratorValue(int index, CalibratorValueGenerator generator)
        {
            var intiial = _context.Settings.CalibratorDefault?.First ?? 0.125;
            var smth = (double)Math.Pow(_context.Settings.CalibratorDefault?.Multiplier ?? 0.25, index) * intiial;
            double currentSecond = FunctionCalculation(generator, smth);
            return currentSecond;
        }

        /// <summary>
        /// Four-parameter logistic D + (A−D)/(1+(x/C)^B). It approaches A as x nears 0 and D as x
        /// grows, and gives (A+D)/2 at x = C. If the calculation throws, the parameters are logged
        /// and 0 is returned.
        /// </summary>
        private static double FunctionCalculation(CalibratorValueGenerator generator, double x)
        {
            try
            {
                return generator.D + (generator.A - generator.D)/
                       (1 + Math.Pow(x/generator.C, generator.B));
            }
            catch (Exception e)
            {
                Logger.Write.Error(
                    $"Unable to calculate example calibrator value. Parameters: a={generator.A};b={generator.B};c={generator.C};d={generator.D};x={x}.",
                    e);
                return 0;
            }
        }

        private static double GenerateNextCurrent(double measurementAfter)
        {
            return VaryValue(measurementAfter, 0.05);
        }

        private static double GenerateNextKineticsCurrent(double measurementAfter)
        {
            return VaryValue(measurementAfter, 0.1);
        }

        /// <summary>
        /// Scales the value by a random factor in [1−spread, 1+spread), e.g. 200 with spread 0.05
        /// lands between 190 and 210.
        /// </summary>
        private static double VaryValue(double value, double spread)
        {
            var lowerFactor = 1 - spread;
            var width = 2 * spread;
            return value * (lowerFactor + width * _Random.NextDouble());
        }

        /// <summary>
        /// Uniform random number between min and max.
        /// </summary>
        private static double Percent(double min, double max)
        {
            return min + (max - min)*_Random.NextDouble();
        }

        /// <summary>
        /// Returns a point at a random fraction between deltaMin and deltaMax of the range,
        /// measured from range.Min. For example, range 90–1100 with 0.02–0.05 yields 110.2 to
        /// 140.5.
        /// </summary>
        private static double Percent(ValueRange range, double deltaMin, double deltaMax)
        {
            var min = range.Min;
            var max = range.Max - min;

            var mn = deltaMax - deltaMin;
            var r = _Random.NextDouble();
            return min + max*(deltaMin + r*mn);
        }

        /// <summary>
        /// Returns the current timestamp, then advances the counter by 0.1.
        /// </summary>
        private double NextTimespanForKineticsMatrix()
        {
            var r = Convert.ToDouble(_counter);
            _counter = _counter + TimespanStep;
            return r;
        }

        private void ResetCounter()
        {
            _counter = 0.0m;
        }

        #endregion

        #region empty data

        /// <summary>
        /// Returns null when the builder defines no field-data matrices. Otherwise it uses the same
        /// container count rule as GenerateRandomData.
        /// </summary>
        public FieldContainers GenerateEmptyFieldData()
        {
            if (_context.Builder.FieldDataMatrices == null)
            {
                return null;
            }

            var containersCount = _context.Builder.UsePlexContainers ? 2 : _layout.Containers.Count;
            var containers = Enumerable.Range(0, containersCount).Select(GenerateFieldContainer);
            var matrixNames = _context.Builder.FieldDataMatrices
                .Select(m => string.IsNullOrEmpty(m.Name) ? m.Id : m.Name).ToList();

            return new FieldContainers(containers, matrixNames);
        }

        #endregion



        /// <summary>
        /// Pairs container i with the index in Builder.Matrices of each Normal matrix.
        /// </summary>
        private IEnumerable<Tuple<int, int>> GetTuples(int i)
        {
            return _context.Builder.Matrices
                .Select((m, i1) => new {Type = m.Type, Index = i1})
                .Where(c => c.Type == assayMatrixType.Normal)
                .Select(c => Tuple.Create(i, c.Index));
        }

        private Container<double> GenerateContainer(int i)
        {
            return new Container<double>(GetMatrices(i));
        }

        private Container<string> GenerateFieldContainer(int i)
        {
            // Each field container holds as many matrices as there are field-data matrices, each
            // sized to the layout's full Height × Width.
            return new Container<string>(FieldDataHelper.GenerateFieldDataMatrices(_context.Builder.FieldDataMatrices.Count(), TotalNumberOfPositions));
        }

        /// <summary>
        /// Holds one random logistic curve. The low asymptote is 10–20% of the range, the high
        /// asymptote 70–80%, the slope between 1.1 and 5, and the inflection point at the middle
        /// calibrator's concentration.
        /// </summary>
        class CalibratorValueGenerator
        {
            private CalibratorValueGenerator(double a, double b, double c, double d)
            {
                this.a = a;
                this.b = b;
                this.c = c;
                this.d = d;
            }

            public double A => a;

            public double B => b;

            public double C => c;

            public double D => d;


            private readonly double a;
            private readonly double b;
            private readonly double c;
            private readonly double d;

            public static CalibratorValueGenerator Create(
                ProtocolWizardContext context,
                int groupCount,
                ValueRange whiteCloudLumResultRange)
            {
                // The default 1/2/2/2 equals 0.125, the same default GetCalibratorValue uses.
                var defaultFirst = context.Settings.CalibratorDefault?.First ?? (1d / 2 / 2 / 2);
                var defMul = context.Settings.CalibratorDefault?.Multiplier ?? 0.25;
                var d = Percent(whiteCloudLumResultRange, 0.1, 0.2);
                var a = Percent(whiteCloudLumResultRange, 0.7, 0.8);
                var b = Percent(1.1, 5);
                // Places C at the concentration of the middle group, e.g. 7 groups give 0.25³ ×
                // 0.125 = 0.001953125.
                var c = Math.Pow(defMul, (double)Math.Floor((groupCount - 1) * 0.5)) * defaultFirst;
                // Arguments are passed as (d, b, c, a), so property A receives the 10–20% value
                // and D the 70–80% value. Calibrator readings therefore rise with concentration
                // and fall as the group number increases.
                return new CalibratorValueGenerator(d, b, c, a);
            }
        }

        /// <summary>
        /// Immutable min/max pair; nothing checks that min does not exceed max.
        /// </summary>
        class ValueRange
        {
            public ValueRange(double min, double max)
            {
                this.min = min;
                this.max = max;
            }

            public double Min => min;

            public double Max => max;

            private readonly double min;
            private readonly double max;
        }
    }
}
