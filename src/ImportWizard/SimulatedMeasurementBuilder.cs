/*
 * Generates random but plausible measurement data for the wizard's layout: one container per
 * layout container (two when plex containers are used), each holding one simulated matrix per
 * configured measurement. The generator is chosen by matrix type: endpoint values, linear kinetics
 * rows, Gaussian scan peaks or rounded spectral rows. All values fall in a range taken from the
 * example measurements (widened by 10% each way) or, failing that, from the technology's min and
 * max. Calibrators sit on a randomly drawn four-parameter curve, and positions seen again within a
 * container reuse their first value with noise. All instances share one static Random, and each
 * instance keeps a time counter that CreateContainers resets before building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Wizard.Steps;
using NormeRex.PlugIns.Logging;

namespace ImportWizard
{
   /// <summary>
   /// Instances keep no per-call cache apart from the time counter and the example dictionaries,
   /// which endpoint generation extends with calculated calibrator values.
   /// </summary>
   internal class SimulatedMeasurementBuilder
   {
      private readonly ILog log;

      private readonly ProtocolWizardStep viewModel;

      /// <summary>
      /// Null when the wizard has no example measurements. A non-null but empty dictionary makes
      /// Min throw here. For example values 10 and 50, the minimum is 9 and the maximum is 55.
      /// </summary>
      private readonly double? exampleCalibratorMin;

      private readonly double? exampleCalibratorMax;

      /// <summary>
      /// Keyed by (container index, measurement index). Each entry is a separate copy of the
      /// examples, so values added under one key stay under that key.
      /// </summary>
      private readonly Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> exampleMeasurements;

      private readonly int totalCalibratorGroupCount;

      private readonly bool useRackLayout;

      /// <summary>
      /// Used as a synthetic time axis. It is kept as a decimal so that repeated 0.1 steps add
      /// exactly, with no drift, before being converted to double.
      /// </summary>
      private decimal throwAwayDecimalToProvideDifferentSeedForEachMeasurement = 0.0M;
      private static readonly decimal throwAwayDecimalToProvideDifferentSeedForEachMeasurementStep = 0.1M;
      private static readonly Random random = new Random();

      public SimulatedMeasurementBuilder(ProtocolWizardStep viewModel, ILog log)
      {
         this.log = log ?? throw new ArgumentNullException(nameof(log));

         this.viewModel = viewModel;

         // With a rack layout, the position loops stop at the first unused position instead of
         // padding it with a zero or an empty row.
         useRackLayout = viewModel.Builder.Layout is RackLayout;

         exampleCalibratorMin = viewModel.ExampleMeasurements?.Min(row => row.Value) * 0.9;
         exampleCalibratorMax = viewModel.ExampleMeasurements?.Max(row => row.Value) * 1.1;
         exampleMeasurements = GetExampleMeasurements(viewModel.ExampleMeasurements ?? new Dictionary<SampleInfo, double>());
         // Computed once, because every curve draw needs it and the Layout property converts the
         // layout again on every read.
         this.totalCalibratorGroupCount = this.Layout.GetTotalSampleGroupCount(InherentType.Calibrator, viewModel.Builder.UsePlexContainers);
      }

      private ILog Log { get { return this.log; } }

      /// <summary>
      /// Each read calls ToLayout anew, including inside the per-position loops.
      /// </summary>
      private Layout Layout { get { return this.viewModel.Builder.Layout.ToLayout(); } }

      private Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> ExampleMeasurements { get { return this.exampleMeasurements; } }

      /// <summary>
      /// Every position loop runs this many iterations over the container's Positions, so the list
      /// must hold at least this many entries unless a rack layout breaks out early.
      /// </summary>
      private int TotalPositionCount
      {
         get
         {
            return this.viewModel.Builder.Layout.Height * viewModel.Builder.Layout.Width;
         }
      }

      private int CalibratorGroupCount
      {
         get { return this.totalCalibratorGroupCount; }
      }

      /// <summary>
      /// Builds keys for container indices 0 through Containers.Count inclusive, crossed with every
      /// endpoint measurement. The index is taken before filtering, so it is the position in the
      /// full measurement list. For measurements [Kinetics, Endpoint, Endpoint], the indices are 1
      /// and 2, which matches the matrixIndex that GenerateMeasurements passes on.
      /// </summary>
      private Dictionary<Tuple<int, int>, Dictionary<SampleInfo, double>> GetExampleMeasurements(Dictionary<SampleInfo, double> source)
      {
         if (source == null)
         {
            return null;
         }

         return Enumerable.Range(0, this.Layout.Containers.Count + 1)
            .SelectMany(containerIndex => this.viewModel.Builder.Measurements
               .Select(item => item.Matrix)
               .Select((matrix, index) => new { type = matrix.Type, index })
               .Where(matrix => matrix.type == MatrixType.Endpoint)
               .Select(matrix => Tuple.Create(containerIndex, matrix.index)))
            .ToDictionary(k => k, v => source.ToDictionary(kv => kv.Key, kv => kv.Value));
      }

      /// <summary>
      /// Resetting first makes simulated times start at 0.0 on every call. Within the call, the
      /// times keep increasing across all containers and matrices.
      /// </summary>
      public Containers<double> CreateContainers()
      {
         this.ResetThrowAwayDecimalToProvideDifferentSeedForEachMeasurement();

         var containerCount = !this.viewModel.Builder.UsePlexContainers
            ? this.Layout.Containers.Count
            : 2;

         var containers = Enumerable.Range(0, containerCount)
            .Select(this.CreateMissingMeasurementsContainer);

         // The names fall back to the matrix Id when Name is null or empty, and they follow the
         // same order as the matrices inside each container.
         var containerNames = this.viewModel.Builder.Measurements.Select(item => item.Matrix).Select(m => !string.IsNullOrEmpty(m.Name) ? m.Name : m.Id).ToList();

         return new Containers<double>(containers, containerNames);
      }

      private IEnumerable<IMatrix<double>> GenerateMeasurements(int containerIndex)
      {
         // The index passed along is what lets endpoint matrices find their example dictionary.
         return this.viewModel.Builder.Measurements.Select((it, index) => this.GenerateMeasurement(it.Matrix, containerIndex, index, it.Technology));
      }

      private IMatrix<double> GenerateMeasurement(Matrix matrix, int containerIndex, int matrixIndex, ProtocolWizardSettingsTechnology technology)
      {
         // Both example bounds come from the same nullable dictionary, so either both apply or the
         // technology's range is used for both.
         var minMax = new ValueRange(
            this.exampleCalibratorMin ?? technology.Min,
            this.exampleCalibratorMax ?? technology.Max);

         switch (matrix.Type)
         {
            case MatrixType.Endpoint:
               return this.CreateSingleStandardMeasurementMatrix(containerIndex, matrixIndex, minMax);
            case MatrixType.Kinetics:
               // When the X axis is unspecified or Index, only the values are kept and the times
               // are dropped. Otherwise time and value pairs are built.
               var isPointInTimePreferred = !matrix.XAxisTypeSpecified || matrix.XAxisType == AxisType.Index;
               return this.CreateSingleKineticsMeasurementMatrix(containerIndex, minMax, isPointInTimePreferred);
            case MatrixType.Scan:
               return this.CreateEndpointMultiMeasurementMatrix(containerIndex, minMax);
            case MatrixType.Spectral:
               // Builds four rounded points per position and hands them to the XYZ factory.
               return this.CreateSingleSpectrumMeasurementMatrix(containerIndex, minMax, technology.Precision);
            default:
               throw new NotSupportedException($"The {matrix.Type} matrix type is not currently supported.");
         }
      }

      private IMatrix<double> CreateSingleSpectrumMeasurementMatrix(int containerIndex, ValueRange minMax, byte precision)
      {
         return ContainersFactory.CreateSingleContainerSingleMatrixXYZ(
            this.CreateContainerMatrixTuples(containerIndex, minMax, 4, precision),
            2, 2)[0][0];
      }

      /// <summary>
      /// For each position it checks, in this order: unused; already seen in this container, giving
      /// ±5% noise around the first value; present in the examples, taken as-is in container 0 and
      /// with noise elsewhere; otherwise calculated fresh.
      /// </summary>
      private IMatrix<double> CreateSingleStandardMeasurementMatrix(int containerIndex, int matrixIndex, ValueRange minMax)
      {
         var measurements = new List<double>();

         var container = this.Layout.GetCorrespondingContainer(containerIndex);

         var existingPositions = new Dictionary<SampleInfo, double>();

         // Drawn once per matrix, so every calibrator in this matrix lies on the same random
         // curve.
         var parameters = FourParameterCurve.CreateFromSettings(this.viewModel, this.CalibratorGroupCount, minMax);

         // Containers sharing a curve container share this dictionary. Without a curve container,
         // key 0 is used.
         var exampleMeasurementsMatrix = this.ExampleMeasurements[Tuple.Create(container.UseCurveContainer ?? 0, matrixIndex)];

         for (var i = 0; i < this.TotalPositionCount; i++)
         {
            var position = container.Positions[i];
            if (!position.IsUsed)
            {
               if (this.useRackLayout)
               {
                  break;
               }

               measurements.Add(0);
               continue;
            }

            if (existingPositions.ContainsKey(position))
            {
               measurements.Add(AddMeasurementNoise(existingPositions[position]));
               continue;
            }

            if (exampleMeasurementsMatrix.ContainsKey(position))
            {
               var value = exampleMeasurementsMatrix[position];
               if (containerIndex > 0)
               {
                  value = AddMeasurementNoise(value);
               }

               // Recording the value makes later repeats of the position vary around it instead of
               // being calculated again.
               measurements.Add(existingPositions[position] = value);
               continue;
            }

            var calculatedMeasurement = existingPositions[position] = this.CreateStandardMeasurement(position, minMax, parameters);
            measurements.Add(calculatedMeasurement);
            // Storing calculated calibrators and normalizers means later containers using the same
            // dictionary take them from the example branch, with noise added, so the curve stays
            // consistent across containers.
            if (this.Layout.GetSampleType(position).IsCalibratorOrNormalizer())
            {
               exampleMeasurementsMatrix.Add(position, calculatedMeasurement);
            }
         }

         return ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(measurements)[0][0];
      }

      private IMatrix<double> CreateSingleKineticsMeasurementMatrix(int containerIndex, ValueRange minMax, bool isPointInTimePreferred)
      {
         var measurements = CreateContainerMatrixTuples(containerIndex, minMax);
         return isPointInTimePreferred
            ? ContainersFactory.CreateSingleContainerSingleMatrixMultiPoints(measurements.Select(row => row.Select(item => item.Item2)))[0][0]
            : ContainersFactory.CreateSingleContainerSingleMatrixKinetics(measurements)[0][0];
      }

      /// <summary>
      /// Each used position gets rowsRequired points along slope*j + intercept, with ±10% noise.
      /// Times come from the shared counter, so the first new position gets 0.0 to 0.9 and the next
      /// gets 1.0 to 1.9. Unused positions yield empty rows.
      /// </summary>
      private IEnumerable<IEnumerable<Tuple<double, double>>> CreateContainerMatrixTuples(int containerIndex, ValueRange minMax, int rowsRequired = 10, byte? precision = null)
      {
         var measurements = new List<List<Tuple<double, double>>>();

         var container = this.Layout.GetCorrespondingContainer(containerIndex);

         var existingPositions = new Dictionary<SampleInfo, List<Tuple<double, double>>>();

         for (var i = 0; i < this.TotalPositionCount; i++)
         {
            List<Tuple<double, double>> row;
            var position = container.Positions[i];
            if (!position.IsUsed)
            {
               if (this.useRackLayout)
               {
                  break;
               }

               row = new List<Tuple<double, double>>();
            }
            else if (existingPositions.ContainsKey(position))
            {
               // Repeats draw new times from the counter, add new noise to each value and keep the
               // point count of the first row.
               row = this.CreateRowOfTimesNoise(existingPositions[position], isPoint: true, precision);
            }
            else
            {
               row = new List<Tuple<double, double>>();
               double slope, yIntercept;
               this.CreateCalculatedSamplePointValues(position, minMax, out slope, out yIntercept);
               for (var j = 1; j <= rowsRequired; ++j)
               {
                  var time = this.GetNextThrowAwayDecimalToProvideDifferentSeedForEachMeasurement();
                  var measurement = AddStrongMeasurementNoise(slope * j + yIntercept); // Simulated positive linear slope
                  if (precision != null)
                  {
                     // Times are rounded too, so a precision of 0 collapses the 0.1 time steps
                     // into whole numbers.
                     time = Math.Round(time, precision.Value);
                     measurement = Math.Round(measurement, precision.Value);
                  }

                  row.Add(Tuple.Create(time, measurement));
               }

               existingPositions[position] = row;
            }

            measurements.Add(row);
         }

         return measurements;
      }

      /// <summary>
      /// Each used position gets a Gaussian peak whose height is the standard measurement for that
      /// position. The peak is centred at 500 and sampled at nine points: 300, 350 and so on up to
      /// 700. Repeats keep these x values and only add ±10% noise to the heights.
      /// </summary>
      private IMatrix<double> CreateEndpointMultiMeasurementMatrix(int containerIndex, ValueRange minMax)
      {
         var measurements = new List<List<Tuple<double, double>>>();

         var container = this.Layout.GetCorrespondingContainer(containerIndex);

         var parameters = FourParameterCurve.CreateFromSettings(this.viewModel, CalibratorGroupCount, minMax);

         var existingPositions = new Dictionary<SampleInfo, List<Tuple<double, double>>>();

         for (var i = 0; i < this.TotalPositionCount; i++)
         {
            List<Tuple<double, double>> row;
            var position = container.Positions[i];
            if (!position.IsUsed)
            {
               if (this.useRackLayout)
               {
                  break;
               }

               row = new List<Tuple<double, double>>();
            }
            else if (existingPositions.ContainsKey(position))
            {
               row = this.CreateRowOfTimesNoise(existingPositions[position], isPoint: false);
            }
            else
            {
               var multiPointResultValue = this.CreateStandardMeasurement(position, minMax, parameters);

               // Simulated inflection point
               var timeInflectionPoint = 500;

               var steepnessDeviationAdjustment = 50;
               // The width is a double in [50, 99), which sets how sharply the peak falls off
               // around 500.
               var steepnessDeviation = RandomValue(steepnessDeviationAdjustment, 99);

               row = new List<Tuple<double, double>>();
               for (var time = 300; time <= 700; time += 50)
               {
                  var yValue = GaussianCurveEquation(multiPointResultValue, timeInflectionPoint, steepnessDeviation, time);
                  row.Add(Tuple.Create((double)time, yValue));
               }

               existingPositions[position] = row;
            }

            measurements.Add(row);
         }

         return ContainersFactory.CreateSingleContainerSingleMatrixKinetics(measurements)[0][0];
      }

      private double GaussianCurveEquation(double amplitude, double xOfMaxValue, double widthRelatedToPeak, double x)
      {
         // Equals the amplitude at xOfMaxValue. With amplitude 1000 and a width of 50, x = 400
         // gives 1000 * exp(-2), about 135.
         return amplitude * Math.Exp(-Math.Pow(x - xOfMaxValue, 2) / 2 / Math.Pow(widthRelatedToPeak, 2));
      }

      /// <summary>
      /// When isPoint is true, the source times are replaced by new counter values. Otherwise they
      /// are copied unchanged. The values always get ±10% noise.
      /// </summary>
      private List<Tuple<double, double>> CreateRowOfTimesNoise(IEnumerable<Tuple<double, double>> source, bool isPoint, byte? precision = null)
      {
         return source
            .Select((execution) =>
            {
               // Simulated noise
               var result = new
               {
                  time = isPoint ? this.GetNextThrowAwayDecimalToProvideDifferentSeedForEachMeasurement() : execution.Item1,
                  value = AddStrongMeasurementNoise(execution.Item2)
               };

               if (precision != null)
               {
                  var time = Math.Round(result.time, precision.Value);
                  var value = Math.Round(result.value, precision.Value);

                  result = new { time, value };
               }

               return Tuple.Create(result.time, result.value);
            })
            .ToList();
      }

      private void CreateCalculatedSamplePointValues(SampleInfo position, ValueRange minMax, out double slope, out double yIntercept)
      {
         // Simulated slope
         switch (this.Layout.SampleTypes.First(it => it.Id == position.TypeId).GetInherentType())
         {
            case InherentType.Calibrator:
               // Passing null makes CreateStandardMeasurement draw a new random curve for each
               // calibrator row.
               slope = this.CreateStandardMeasurement(position, minMax, null);
               yIntercept = RandomValue(minMax, 0.02, 0.05);
               break;
            case InherentType.Zero:
               slope = 0;
               yIntercept = this.CreateStandardMeasurement(position, minMax, null);
               break;
            case InherentType.Blank:
               slope = 0;
               yIntercept = RandomValue(minMax, 0.02, 0.05);
               break;
            default:
               // Other sample types get a random rising slope between 0.01 and 10 per step and
               // start 5–10% up the range.
               slope = RandomValue(0.01, 10);
               yIntercept = RandomValue(minMax, 0.05, 0.1);
               break;
         }
      }

      /// <summary>
      /// Calibrators are placed on the curve by group. Zero types are split by name: B0 gives
      /// 90–100% of the range, NSB or ZERO gives 2–5%, and anything else gives 1–100%. Blanks get
      /// 0–0.1%, and every other type can fall anywhere in the range. The B0 test comes first, so a
      /// name containing both B0 and ZERO takes the B0 branch.
      /// </summary>
      private double CreateStandardMeasurement(SampleInfo position, ValueRange minMax, FourParameterCurve parameters = null)
      {
         var sampleType = this.Layout.SampleTypes.First(it => it.Id == position.TypeId);
         switch (sampleType.GetInherentType())
         {
            case InherentType.Calibrator:
               parameters = parameters ?? FourParameterCurve.CreateFromSettings(this.viewModel, this.CalibratorGroupCount, minMax);
               // Group is treated as 1-based, so group 1 maps to the first calibrator
               // concentration.
               return CreateCalibratorMeasurement((position.Group - 1), parameters);
            case InherentType.Zero:
               if (sampleType.Name.ToUpperInvariant().Contains("B0"))
               {
                  return RandomValue(minMax, 0.9, 1);
               }

               if (sampleType.Name.ToUpperInvariant().Contains("NSB") || sampleType.Name.ToUpperInvariant().Contains("ZERO"))
               {
                  return RandomValue(minMax, 0.02, 0.05);
               }

               return RandomValue(minMax, 0.01, 1);
            case InherentType.Blank:
               return RandomValue(minMax, 0, 0.001);
            default:
               return RandomValue(minMax, 0, 1);
         }
      }

      /// <summary>
      /// The concentration is first * multiplier^index. With the defaults 0.125 and 0.25, index 0
      /// gives 0.125 and index 2 gives 0.0078125.
      /// </summary>
      private double CreateCalibratorMeasurement(int positionIndex, FourParameterCurve parameters)
      {
         var defaultCalibratorFirst = this.viewModel.Settings.CalibratorDefault?.First ?? 0.125;
         var iteratorAdjustedFirst = Math.Pow(this.viewModel.Settings.CalibratorDefault?.Multiplier ?? 0.25, positionIndex) * defaultCalibratorFirst;
         return Compute(parameters, iteratorAdjustedFirst);
      }

      private double Compute(FourParameterCurve parameters, double x)
      {
         try
         {
            // Top holds the 10–20% point of the range and Bottom the 70–80% point. The result
            // therefore moves from near Top at small x, through their midpoint at x = Midpoint,
            // towards Bottom at large x.
            return parameters.Bottom + ((parameters.Top - parameters.Bottom) / (1 + Math.Pow(x / parameters.Midpoint, parameters.Slope)));
         }
         catch (Exception exception)
         {
            // Any exception is logged with every curve parameter and x, and the value falls back
            // to 0.
            this.Log.Error($"Unable to calculate example calibrator value. Parameters: a={parameters.Top};b={parameters.Slope};c={parameters.Midpoint};d={parameters.Bottom};x={x}.", exception);
            return 0;
         }
      }

      private static double AddMeasurementNoise(double source)
      {
         return RandomizeAround(source, 0.05);
      }

      private static double AddStrongMeasurementNoise(double source)
      {
         return RandomizeAround(source, 0.1);
      }

      /// <summary>
      /// Multiplies by a factor in [1 - f, 1 + f). With f = 0.05 and a source of 200, the result
      /// lies between 190 and 210.
      /// </summary>
      private static double RandomizeAround(double source, double offsetFactor)
      {
         var min = 1 - offsetFactor;
         var delta = 2 * offsetFactor;
         return source * (min + delta * random.NextDouble());
      }

      private static double RandomValue(double valueMin, double valueMax)
      {
         return valueMin + (valueMax - valueMin) * random.NextDouble();
      }

      /// <summary>
      /// The offsets are fractions of the range. For a range of 9..55 with offsets 0.9..1, the
      /// result lies between 50.4 and 55.
      /// </summary>
      private static double RandomValue(ValueRange range, double offsetMin, double offsetMax)
      {
         var min = range.Min;
         var delta = range.Max - min;
         var rovAvgOffset = offsetMax - offsetMin;
         var randomAverageOffsetAmount = random.NextDouble();
         return min + delta * (offsetMin + (randomAverageOffsetAmount * rovAvgOffset));
      }

      /// <summary>
      /// Returns the current value and then advances it, so the first call after a reset returns
      /// 0.0.
      /// </summary>
      private double GetNextThrowAwayDecimalToProvideDifferentSeedForEachMeasurement()
      {
         var nextDecimalResult = Convert.ToDouble(this.throwAwayDecimalToProvideDifferentSeedForEachMeasurement);
         this.throwAwayDecimalToProvideDifferentSeedForEachMeasurement += throwAwayDecimalToProvideDifferentSeedForEachMeasurementStep;
         return nextDecimalResult;
      }

      private void ResetThrowAwayDecimalToProvideDifferentSeedForEachMeasurement()
      {
         this.throwAwayDecimalToProvideDifferentSeedForEachMeasurement = 0.0M;
      }

      /// <summary>
      /// Returns null when there are no field data matrices. Plex mode uses one container here,
      /// whereas CreateContainers uses two.
      /// </summary>
      public FieldContainers CreateFieldContainers(int? positionCount = null)
      {
         if (!this.viewModel.Builder.HasFieldDataMatrices)
         {
            return null;
         }

         var containerCount = !this.viewModel.Builder.UsePlexContainers
            ? this.Layout.Containers.Count
            : 1;

         return FieldDataHelper.GenerateFieldDataContainers(this.viewModel.Builder.FieldDataMatrices, positionCount ?? this.TotalPositionCount, containerCount);
      }

      #region Technology-Specific Methods

      private Container<double> CreateMissingMeasurementsContainer(int containerIndex)
      {
         return new Container<double>(GenerateMeasurements(containerIndex));
      }

      #endregion Technology-Specific Methods

      /// <summary>
      /// Holds one randomly drawn four-parameter logistic curve that Compute evaluates.
      /// </summary>
      private class FourParameterCurve
      {
         private readonly double top;
         private readonly double slope;
         private readonly double midpoint;
         private readonly double bottom;

         private FourParameterCurve(double top, double slope, double midpoint, double bottom)
         {
            this.top = top;
            this.slope = slope;
            this.midpoint = midpoint;
            this.bottom = bottom;
         }

         public double Top { get { return this.top; } }

         public double Slope { get { return this.slope; } }

         public double Midpoint { get { return this.midpoint; } }

         public double Bottom { get { return this.bottom; } }

         /// <summary>
         /// The end levels and a slope between 1.1 and 5 are random. The midpoint is set to the
         /// concentration of the middle calibrator group.
         /// </summary>
         public static FourParameterCurve CreateFromSettings(ProtocolWizardStep viewModel, int totalCalibratorGroupCount, ValueRange minMax)
         {
            var defaultFirst = viewModel.Settings.CalibratorDefault?.First ?? 0.125;
            var multiplier = viewModel.Settings.CalibratorDefault?.Multiplier ?? 0.25;
            var max = RandomValue(minMax, 0.1, 0.2);
            var min = RandomValue(minMax, 0.7, 0.8);
            var half = RandomValue(1.1, 5);

            // With 7 groups and the default settings, Floor(3) = 3 gives 0.125 * 0.25^3 =
            // 0.001953125.
            var iteratorAdjustedMiddle = Math.Pow(multiplier, Math.Floor((totalCalibratorGroupCount - 1) * 0.5)) * defaultFirst;
            return new FourParameterCurve(max, half, iteratorAdjustedMiddle, min);
         }
      }

      /// <summary>
      /// An immutable pair of bounds, with no check on their order.
      /// </summary>
      private class ValueRange
      {
         private readonly double min;
         private readonly double max;

         public ValueRange(double min, double max)
         {
            this.min = min;
            this.max = max;
         }

         public double Min { get { return this.min; } }

         public double Max { get { return this.max; } }
      }
   }
}
