/*
 * Turns plate readings exposed through COM matrix-data interfaces into Containers<double>, with
 * one Container per plate and one IMatrix per matrix that has data. Convert first validates the
 * input and snapshots it into a MeasurementsWrapper, whose WellData entries hold a live well
 * enumerator already on the first well. ConvertToPmc then sends each WellData down the endpoint or
 * kinetics path according to its reading type. Both paths use lazy iterators that advance the COM
 * enumerators only as ContainersFactory consumes them, and assay matrix definitions come from the
 * first plate alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MATRIXDATALib;
using MANTAENUMSLib;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Common;
using Matrix = NormeRex.Data.Xml.Matrix;

namespace NormeRex.ImportMethods.MIS
{
    using Tuple = System.Tuple;

    public static class PlatesDataToPmc
    {
        /// <summary>
        /// namesOfMatrices is indexed by matrix position and must have an entry for every matrix of
        /// the first plate; assayMatrices receives the definitions built from that plate.
        /// </summary>
        public static Containers<double> Convert(PlatesData platesData, List<string> namesOfMatrices, bool isDataSpectral, bool isRack, out Matrix[] assayMatrices)
        {
            MeasurementsWrapper wrapper = ExtractMeasurementsWrapper(platesData);
            return ConvertToPmc(wrapper, namesOfMatrices, isDataSpectral, isRack, out assayMatrices);
        }

        private static MeasurementsWrapper ExtractMeasurementsWrapper(PlatesData platesData)
        {
            if (platesData == null)
            {
                throw new ArgumentNullException("platesData");
            }

            var mdcArray = GetMdcArray(platesData);

            int numPlates = mdcArray.Length;
            if (numPlates == 0)
            {
                throw new ArgumentException("PlatesData object does not contain any plates");
            }

            // The first plate's matrix count is applied to every plate, so later plates are read
            // with the same one-based indices.
            int numMatrices = mdcArray[0].Count;
            if (numMatrices == 0)
            {
                throw new ArgumentException("PlatesData object does not contain any matrices");
            }

            Logger.Debug(String.Format("MIS import detected {0} plates with {1} matrices.", numPlates, numMatrices), null);

            return WrapMeasurements(mdcArray, numPlates, numMatrices);
        }

        private static MeasurementsWrapper WrapMeasurements(IMatrixDataCollection[] mdcArray, int numPlates, int numMatrices)
        {
            if (numPlates < 1)
            {
                throw new ArgumentException("Measurements data must contain at least one plate.", "numPlates");
            }

            if (numMatrices < 1)
            {
                throw new ArgumentException("Measurements data must contain at least one matrix.", "numMatrices");
            }

            // The ToArray calls in the Plate and MeasurementsWrapper constructors run this at
            // once, so every COM matrix and its well enumerator are fetched here rather than
            // during conversion.
            return new MeasurementsWrapper
            (
                Enumerable.Range(0, numPlates).Select(p =>
                    new MeasurementsWrapper.Plate(
                        Enumerable.Range(0, numMatrices).Select(m => GetCommonMatrixData(mdcArray, p, m))
                                                        .Select(cmd => new MeasurementsWrapper.WellData(GetWellDataEnumerator(cmd), cmd.Type))))
            );
        }

        private static Containers<double> ConvertToPmc(MeasurementsWrapper wrapper, List<string> namesOfMatrices, bool isDataSpectral, bool isRack, out Matrix[] assayMatrices)
        {
            List<Container<double>> containers = new List<Container<double>>();
            List<Matrix> matrices = new List<Matrix>();

            // With several matrices the identifiers are numbered from one, so three matrices give
            // Raw1, Raw2 and Raw3; with one matrix the format has no placeholder and the
            // identifier is just Raw.
            string rawIdentifierFormat = "Raw" + (wrapper.Plates[0].Data.Length > 1 ? "{0}" : String.Empty);

            for (int zPlate = 0; zPlate < wrapper.Plates.Length; zPlate++)
            {
                MeasurementsWrapper.Plate plate = wrapper.Plates[zPlate];
                List<IMatrix<double>> pmcMatrices = new List<IMatrix<double>>();
                for (int zMatrix = 0; zMatrix < plate.Data.Length; zMatrix++)
                {
                    MatrixType type;
                    IMatrix<double> pmcMatrix = ConvertToMatrix(plate.Data[zMatrix], isRack, out type);

                    // A null or empty matrix is left out of the plate's container, so any later
                    // matrices take lower positions in its list.
                    if (pmcMatrix != null && pmcMatrix.NumPositions != 0)
                    {
                        pmcMatrices.Add(pmcMatrix);

                        if (zPlate == 0) // Create matrix defintions from first plate
                        {
                            string rawIdentifier = string.Format(rawIdentifierFormat, zMatrix + 1);
                            // isDataSpectral overrides the detected type; a matrix skipped on
                            // plate 0 gets no definition, so assayMatrices can be shorter than
                            // namesOfMatrices.
                            Matrix matrix = pmcMatrix.ResolveMatrixDefinition(rawIdentifier, namesOfMatrices[zMatrix], 
                                isDataSpectral ? MatrixType.Spectral : type);
                            matrices.Add(matrix);
                        }
                    }
                }
                // A container is added for every plate even when all its matrices were skipped,
                // which keeps the container index equal to the plate index.
                containers.Add(new Container<double>(pmcMatrices));
            }

            assayMatrices = matrices.ToArray();

            return new Containers<double>(containers, namesOfMatrices);
        }

        /// <summary>
        /// Returns null when there are no usable readings, and ConvertToPmc then skips the matrix;
        /// type is assigned only on the endpoint and kinetics paths, because the other cases throw.
        /// </summary>
        private static IMatrix<double> ConvertToMatrix(MeasurementsWrapper.WellData wellData, bool isRack, out MatrixType type)
        {            
            READINGTYPE readingType = wellData.Type;
            switch (readingType)
            {
                case READINGTYPE.READINGTYPE_ENDPOINT:
                    IEnumerable<double> readings = GetEndpointData(wellData.Data, isRack);
                    type = MatrixType.Endpoint;
                    try
                    {
                        // GetEndpointData is a lazy iterator, so its NoReadingsException can only
                        // surface while the factory enumerates the readings; that is why the try
                        // wraps this call and not the GetEndpointData call.
                        return ContainersFactory.CreateSingleContainerSingleMatrixSinglePoint(readings).First()[0];
                    }
                    catch (NoReadingsException)
                    {
                        return null;
                    }

                case READINGTYPE.READINGTYPE_KINETICS:
                    wellData.Data.Reset();
                    wellData.Data.MoveNext();
                    var kineticData = GetKineticData(wellData.Data);
                    type = MatrixType.Kinetics;
                    IMatrix<double> matrix = ContainersFactory.CreateSingleContainerSingleMatrixKinetics(kineticData).First()[0];

                    // A kinetic matrix in which no position has points, for example because every
                    // well reports zero cycles, counts as no data; the cast requires the factory
                    // to return a Matrix2D<double>.
                    if (((Matrix2D<double>)matrix).All(pos => !pos.HasPoints))
                    {
                        return null;
                    }
                    return matrix;
                case READINGTYPE.READINGTYPE_SCAN:
                    throw new NotImplementedException("READINGTYPE_SCAN is not yet implemented");
                // SPECTRUM and IMAGE also land here, so spectral input still has to arrive as
                // endpoint or kinetics readings; isDataSpectral only relabels the resulting matrix
                // type.
                default:
                    throw new NotImplementedException("ReadingType is not supported");
            }
        }


        /// <summary>
        /// Starts from the enumerator's current position, the first well, and the do-while reads
        /// Current before its first MoveNext so that well is not skipped.
        /// </summary>
        private static IEnumerable<double> GetEndpointData(IEnumerator enumeratorWells, bool isRack)
        {
            bool hasReadings = false;
            do
            {
                bool hasValue;
                double wellReading = GetEndpointReading(enumeratorWells, out hasValue);

                if (hasValue && !hasReadings)
                {
                    hasReadings = true;
                }

                // In rack mode the first non-OK well ends the sequence, so statuses OK, OK,
                // NOTREAD, OK give two readings; a non-OK first well ends the sequence empty,
                // before the NoReadingsException check.
                if (isRack && !hasValue)
                {
                    yield break;
                }

                yield return wellReading;
            } while (enumeratorWells.MoveNext());

            // In plate mode every well's reading is yielded, and a single OK well anywhere is
            // enough to avoid this exception.
            if (!hasReadings)
            {
                throw new NoReadingsException();
            }
        }

        private static double GetEndpointReading(IEnumerator enumeratorWells, out bool hasValue)
        {
            IEndpointWellData endpointPosition = enumeratorWells.Current as IEndpointWellData;
            if (endpointPosition == null)
            {
                throw new NullReferenceException("enumeratorWells is null");
            }

            // Only READSTATUS_OK counts as a value; wells with other statuses still return their
            // Reading, and the caller decides whether to keep it.
            hasValue = endpointPosition.ReadStatus == READSTATUS.READSTATUS_OK;
            return endpointPosition.Reading;
        }

        private static IEnumerator GetWellDataEnumerator(ICommonMatrixData cmd)
        {
            IEnumerable wellList = cmd.Wells as IEnumerable;
            if (wellList == null)
            {
                throw new InvalidOperationException("ICommonMatrixData Wells is null");
            }

            // Reset followed by MoveNext leaves Current on the first well, the position the
            // endpoint path starts from.
            IEnumerator enumeratorWells = wellList.GetEnumerator();
            enumeratorWells.Reset();
            enumeratorWells.MoveNext();

            return enumeratorWells;
        }

        private static ICommonMatrixData GetCommonMatrixData(IMatrixDataCollection[] mdcArray, int zPlateNum, int zMatrixNum)
        {
            // The COM collection is indexed from one, so zero-based matrix m is fetched as Item(m
            // + 1).
            var pmd = mdcArray[zPlateNum].Item(zMatrixNum + 1);
            return pmd as ICommonMatrixData;
        }

        private static IMatrixDataCollection[] GetMdcArray(PlatesData platesData)
        {
            //Get the plates
            return (platesData.Plates as IEnumerable).Cast<Object>().Select(plate => ((plate as IMatrixDataCollection))).ToArray();
        }

        private static Tuple<double,double> GetKineticPoint(IEnumerator kineticCycles)
        {

            IKineticItemData cycleData = kineticCycles.Current as IKineticItemData;
            if (cycleData == null) { throw new NullReferenceException("IKineticItemData is null"); }
            var cycleReadingTime = cycleData.Time;
            var cycleReadingValue = cycleData.Reading;
            return new Tuple<double, double>(cycleReadingTime, cycleReadingValue);
        }

        private static IEnumerator GetKineticCyclesDataEnumerator(IEnumerator enumeratorWells)
        {
            IKineticWellData wellData = enumeratorWells.Current as IKineticWellData;
            if (wellData == null) { throw new NullReferenceException("IKineticWellData enumeratorWells is null"); }

            // A well with zero cycles yields null here, and GetKineticData turns that into an
            // empty point sequence so the position keeps its slot.
            if (wellData.NumCycles == 0)
            {
                return null;
            }

            IEnumerator enumeratorCycles = (wellData.Cycles as IEnumerable)?.GetEnumerator();
            if (enumeratorCycles == null) { throw new NullReferenceException("enumeratorCycles is null"); }

            return enumeratorCycles;
        }

        private static IEnumerable<Tuple<double, double>> GetKineticReadingsForPosition(IEnumerator enumeratorCycles)
        {
            // Resetting first makes each enumeration restart at the first cycle; every point is
            // the pair (Time, Reading).
            enumeratorCycles.Reset();
            while (enumeratorCycles.MoveNext())
            {
                Tuple<double, double> point = GetKineticPoint(enumeratorCycles);
                yield return point;
            }
        }

        private static IEnumerable<IEnumerable<Tuple<double, double>>> GetKineticData(IEnumerator enumeratorWells)
        {
            // GetKineticData resets on its own, so it reads from the first well no matter where
            // the caller left the enumerator; each inner sequence keeps the cycle enumerator of
            // the well that was current when it was yielded.
            enumeratorWells.Reset();

            while (enumeratorWells.MoveNext())
            {
                IEnumerator enumeratorCycles = GetKineticCyclesDataEnumerator(enumeratorWells);
                if (enumeratorCycles == null)
                {
                    yield return Enumerable.Empty<Tuple<double, double>>();
                    continue;
                }

                yield return GetKineticReadingsForPosition(enumeratorCycles);
            }
        }
    }

    /// <summary>
    /// Plates[p].Data[m] holds matrix m + 1 of plate p, as built by WrapMeasurements.
    /// </summary>
    internal class MeasurementsWrapper
    {
        public Plate[] Plates { get; }

        public MeasurementsWrapper(IEnumerable<Plate> plates)
        {
            Plates = plates.ToArray();
        }

        internal class Plate
        {
            public WellData[] Data { get; }

            public Plate(IEnumerable<WellData> wellData)
            {
                Data = wellData.ToArray();
            }
        }

        /// <summary>
        /// Pairs a stateful COM well enumerator with its reading type; the endpoint path consumes
        /// it from its current position without resetting, and ConvertToPmc converts each WellData
        /// once.
        /// </summary>
        internal class WellData
        {
            public IEnumerator Data { get; }
            public READINGTYPE Type { get; }

            public WellData(IEnumerator data, READINGTYPE type)
            {
                Data = data;
                Type = type;
            }
        }
    }
}
