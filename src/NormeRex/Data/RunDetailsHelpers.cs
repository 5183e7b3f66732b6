/*
 * Converts flag markings between their stored form in a run's user data and in-memory lookups or
 * point references, and back again. In the stored form, flags are comma-separated integer lists
 * tagged with an optional container and matrix number. The reading methods parse each CSV entry
 * with the shared culture. The reference builders turn the stored 1-based numbers into 0-based
 * indices, using the first container or matrix when none is specified. The writing methods use
 * SelectFromMatrices to visit every matrix of every container and serialize its flags. The
 * sample-name reader finds a table column through the position of the first 0 in the assay's array
 * numbers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.Data
{
    public static class RunDetailsHelpers
    {

        /// <summary>
        /// Returns container, matrix, points
        /// </summary>
        public static Dictionary<int, Dictionary<int, int[]>> GetFlaggedPositions(
            this AssayRunDetails assayRunDetails)
        {
            // The outer key is the container number and the inner key is the matrix number, both
            // 1-based as stored.
            var flaggedPoints = new Dictionary<int, Dictionary<int, int[]>>();

            if (assayRunDetails.Assay?.UserData?.Flagged != null)
            {
                var userDataPositions = assayRunDetails.Assay.UserData.Flagged;
                for (var c = 0; c < userDataPositions.Length; c++)
                {
                    var dataPoins = userDataPositions[c];
                    // Blank entries are skipped, so they never create an empty inner dictionary.
                    if (!string.IsNullOrWhiteSpace(dataPoins.Value))
                    {
                        // A missing number defaults to 1, which matches the serializers: they
                        // leave the Specified flag off for the first container or matrix.
                        var uContainerNum = dataPoins.ContainerSpecified ? dataPoins.Container : 1; //otherwise default;
                        var uMatrixNum = dataPoins.MatrixSpecified ? dataPoins.Matrix : 1; // otherwise default;
                        var flaggedPositions = CsvFormatter.ReadCsvToInts(dataPoins.Value, Accessors.CultureHolder.Culture);
                        if (flaggedPoints.ContainsKey(uContainerNum))
                        {
                            // Several entries for the same container and matrix are merged without
                            // repeats: [1,2] followed by [2,5] gives [1,2,5]. A first entry is
                            // stored exactly as parsed.
                            if (flaggedPoints[uContainerNum].ContainsKey(uMatrixNum))
                                flaggedPoints[uContainerNum][uMatrixNum] = flaggedPoints[uContainerNum][uMatrixNum]
                                    .Concat(flaggedPositions)
                                    .Distinct()
                                    .ToArray();
                            else
                                flaggedPoints[uContainerNum].Add(uMatrixNum, flaggedPositions);
                        }
                        else
                            flaggedPoints[uContainerNum] = new Dictionary<int, int[]> { { uMatrixNum, flaggedPositions } };
                    }
                }
            }
            return flaggedPoints;
        }
        public static int[] GetFlaggedPositions(this AssayRunDetails assayRunDetails, int uContainerNum, int uMatrixNum)
        {
            // The whole map is rebuilt from the user data on every call.
            var flaggedPoints = assayRunDetails.GetFlaggedPositions();
            if (!flaggedPoints.Keys.Contains(uContainerNum))
            {
                // A missing container or matrix returns an empty array, never null.
                return new int[0];
            }

            if (!flaggedPoints[uContainerNum].ContainsKey(uMatrixNum))
            {
                return new int[0];
            }

            return flaggedPoints[uContainerNum][uMatrixNum];
        }

        public static IEnumerable<DataPointReference> GetFlaggedPositionsReferences(
            this AssayRunDetails assayRunDetails)
        {
            // This is a lazy iterator, so parsing happens on each enumeration. A null run yields
            // nothing.
            if (assayRunDetails?.Assay?.UserData?.Flagged != null)
            {
                var userDataPositions = assayRunDetails.Assay.UserData.Flagged;
                for (int i1 = 0; i1 < userDataPositions.Length; i1++)
                {
                    var dataPoins = userDataPositions[i1];
                    // Values are converted to 0-based: stored container 2 becomes index 1, and an
                    // unspecified container becomes 0.
                    var uContainerNum = dataPoins.ContainerSpecified ? dataPoins.Container - 1 : 0;
                    var uMatrixNum = dataPoins.MatrixSpecified ? dataPoins.Matrix - 1 : 0;
                    var flaggedPositions = CsvFormatter.ReadCsvToInts(dataPoins.Value, Accessors.CultureHolder.Culture);
                    for (int i2 = 0; i2 < flaggedPositions.Length; i2++)
                    {
                        var position = flaggedPositions[i2];
                        // Positions are converted from 1-based to 0-based: the value "3,7" yields
                        // positions 2 and 6.
                        yield return new DataPointReference(uContainerNum, uMatrixNum, position-1);
                    }
                }
            }
        }
        public static IEnumerable<DataPointReference> GetFlaggedPointsReferences(
            this AssayRunDetails assayRunDetails)
        {
            if (assayRunDetails?.Assay?.UserData?.FlaggedPoints != null)
            {
                var userDataPosition =
                    assayRunDetails
                    .Assay
                    .UserData
                    .FlaggedPoints;

                foreach (var dataPoint in userDataPosition)
                {
                    var uContainerNum = dataPoint.ContainerSpecified ? dataPoint.Container - 1 : 0;
                    var uMatrixNum = dataPoint.MatrixSpecified ? dataPoint.Matrix - 1 : 0;
                    // PosId has no Specified flag, so it is always read as 1-based and
                    // decremented.
                    var u3rdDimIndex = dataPoint.PosId - 1;

                    var points = CsvFormatter.ReadCsvToInts(dataPoint.Points, Accessors.CultureHolder.Culture);
                    for (int i2 = 0; i2 < points.Length; i2++)
                    {
                        var position = points[i2];
                        // Each point produces a four-index reference: container, matrix, third
                        // dimension and point, all 0-based.
                        yield return new DataPointReference(uContainerNum, uMatrixNum, u3rdDimIndex, position - 1);
                    }
                }
            }
        }
        public static IEnumerable<DataPointReference> GetFlaggedPointsAndPositions(
            this AssayRunDetails assayRunDetails)
        {
            var positionsReferences = assayRunDetails.GetFlaggedPositionsReferences();
            var pointsReferences = assayRunDetails.GetFlaggedPointsReferences();
            // Point references come before position references. Both sequences are lazy, so each
            // enumeration parses the user data again.
            return pointsReferences.Concat(positionsReferences);
        }
        public static AssayRunDetailsAssayUserDataPositions[] SerializeFlaggedPositions(this Containers<double> containers)
        {
            // Each matrix produces one entry. Matrices whose CSV comes out null or empty are
            // dropped, so a matrix without flags writes nothing.
            return 
                SelectFromMatrices(containers, (matrix, c, zcindex) =>
                {
                    var positions = matrix.ExtractFlaggedPositions();
                    var serializedFlaggedPositions = CsvFormatter.ConvertToCsv(positions, Accessors.CultureHolder.Culture);
                    return new[]
                    {
                        new AssayRunDetailsAssayUserDataPositions()
                        {
                            // zcindex and c are 0-based. The second container writes Container 2
                            // with ContainerSpecified true. The first writes Container 1
                            // unspecified, which the readers map back to 1 or to index 0.
                            Container = zcindex + 1,
                            ContainerSpecified = zcindex > 0,
                            Matrix = c + 1,
                            MatrixSpecified = c > 0,
                            Value = serializedFlaggedPositions,
                        }

                    };
                })
                .Where(_ => !string.IsNullOrEmpty(_.Value)).ToArray();
        }
        public static AssayRunDetailsAssayUserDataPosition[] SerializeFlaggedPoints(this Containers<double> containers)
        {
            // Each matrix produces one entry per key of ExtractFlaggedPoints, and that key becomes
            // PosId. Entries with empty Points are filtered out afterwards.
            return SelectFromMatrices(containers, (matrix, c, zcindex) => matrix.ExtractFlaggedPoints().Select((_) =>
                {
                    var serializedFlaggedPoints = CsvFormatter.ConvertToCsv(_.Value, Accessors.CultureHolder.Culture);
                    return new AssayRunDetailsAssayUserDataPosition
                    {
                        Container = zcindex + 1,
                        ContainerSpecified = zcindex > 0,
                        Matrix = c + 1,
                        MatrixSpecified = c > 0,
                        PosId = _.Key,
                        Points = serializedFlaggedPoints
                    };
                }).ToArray())
                .Where(_ => !string.IsNullOrEmpty(_.Points))
                .ToArray();
        }

        /// <summary>
        /// Flattens containers and then their matrices. The selector receives the matrix, its
        /// 0-based matrix index and its 0-based container index, in that order, and its arrays are
        /// concatenated.
        /// </summary>
        private static IEnumerable<T> SelectFromMatrices<T>(Containers<double> containers,
            Func<IMatrix<double>, int, int, T[]> matrixSelector)
        {
            return containers
                .Select((container, zContainerIndex) => new { container, zContainerIndex })
                .SelectMany(_ => _.container.Select((matrix, zMatrixIndex) => new { matrix, zMatrixIndex, _.zContainerIndex }))
                .SelectMany(_ => matrixSelector(_.matrix, _.zMatrixIndex, _.zContainerIndex));
        }

        public static List<string> GetSampleNames(this AssayRunDetails runDetails)
        {

            // The index of the first 0 in ArrayTransNums selects which TableData column holds the
            // sample names. If there is no 0, an empty list is returned.
            var arrayData = CsvFormatter.ReadCsvToInts(runDetails.Assay.ArrayTransNums, Accessors.CultureHolder.Culture);
            var sampleColumn = arrayData.ToList().IndexOf(0);
            if (sampleColumn < 0) return new List<string>();
            // That column is escaped CSV text, which is unescaped and split into one name per
            // value.
            var sampleNames = CsvFormatter.UnescapeAndReadCsvToStrings(runDetails?.Assay?.UserData?.TableData[sampleColumn], Accessors.CultureHolder.Culture)
                .ToList();
            return sampleNames;
        }
    }
}
