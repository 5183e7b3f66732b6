using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Helpers;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;

namespace NormeRex.Data
{
    public static class DataAccessHelpers
    {
        /// <summary>
        /// Find the positions on container <paramref name="izContainerNum"/> of the same <paramref name="typeId"/>
        /// and <paramref name="groupNum"/>, and use that list to find the values in 
        /// <paramref name="pmc"/> on matrix <paramref name="izMatrixNum"/> at those positions.  Return the average
        /// of the non-null values of those positions, or NaN if there are none.
        /// </summary>
        /// <param name="pmc"></param>
        /// <param name="layoutDetails"></param>
        /// <param name="izContainerNum">zero-based container index</param>
        /// <param name="izMatrixNum">zero-based matrix index</param>
        /// <param name="typeId">enumerated SampleType.TypeId</param>
        /// <param name="groupNum">enumerated SampleType.SampleType.GroupNum</param>
        /// <returns></returns>
        public static double GetEndpointGroupAverage(this NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails, NormeRex.Data.Pmc.Containers<double> pmc,
                    int izContainerNum, int izMatrixNum, int typeId, int groupNum) {
            // The layout alone decides which positions belong to the sample type and group; the
            // readings play no part in this choice.
            var positions = NormeRex.Data.Layout.LayoutDetailsExtensions.Positions(layoutDetails, izContainerNum, new SampleInfo(typeId, groupNum)).ToList();
            // An empty position list means the layout has no such sample, which is a caller error;
            // this differs from the NaN returned below when positions exist but all readings are
            // missing.
            if (!positions.Any()) {
                // No sample of the given typeId/groupNum on the given matrix.   
                throw new ArgumentException(string.Format("There are no positions of typeId {0} and groupNum {1} on matrix {2} of container {3}.", typeId, groupNum, izMatrixNum, izContainerNum));
            }

            // Positions are passed on with no range check of their own, so they must lie within
            // the matrix's positions.
            var values = GetEndpointValidValues(
                            pmc.GetMatrix1D(izContainerNum, izMatrixNum),
                            positions
                            ).ToList();
            // Average() throws on an empty sequence, so an empty list must be caught first.
            if (values.Any()) {
                return values.Average();

            } else {
                // NaN flags "wells exist but none has a reading"; for example, three wells all
                // missing element 0 give NaN, not 0.
                return Double.NaN;
            }
        }

        /// <summary>
        /// Only element 0 of each position counts, and positions with no value there are skipped,
        /// so missing readings lower the count instead of counting as zero.
        /// </summary>
        public static IEnumerable<double> GetEndpointValidValues(Matrix1D<double> matrix,
            IEnumerable<int> positions) {
            foreach (var i in positions) {
                var p = matrix[i];
                if (p[0].HasValue) {
                    yield return p[0].Value;
                }
            }
        }

        /// <summary>
        /// Get a Matrix from the Containers object.  This function since performs all the error checking once for the
        /// entire assay, which otherwise has to be done for each access in the STDE functions.
        /// </summary>
        /// <param name="pmc"></param>
        /// <param name="izContainerNum">zero-based container index, must be less than pmc.NumContainers</param>
        /// <param name="izMatrixNum">zero-based matrix index, must be less than pmc.NumMatrices</param>
        /// <returns></returns>
        public static TMatrix GetMatrix<TMatrix, TData>(this NormeRex.Data.Pmc.Containers< TData > pmc,
                                          int izContainerNum, int izMatrixNum)
                            where TMatrix : class 
            where TData : struct  
            {
            // Containers and matrices are checked here once, so callers that loop over positions
            // can index without repeating these checks.
            if (izContainerNum < 0 || izContainerNum >= pmc.NumContainers)
            {
                // The user sees a one-based index; a bad izContainerNum of 4 with 4 containers is
                // reported as "Container index 5 is out of range (valid range 1->4)".
                throw new UserFriendlyMessageException("Container index " + (izContainerNum + 1) + " is out of range (valid range 1->" + pmc.NumContainers + ").");
            }
            if (izMatrixNum < 0 || izMatrixNum >= pmc.NumMatrices)
            {
                throw new UserFriendlyMessageException("Matrix index " + (izMatrixNum + 1) + " is out of range (valid range 1->" + pmc.NumMatrices + ").");
            }
            // A matrix of another shape than TMatrix comes back as null through the "as" cast and
            // is not reported here.
            return pmc[izContainerNum][izMatrixNum] as TMatrix;
        }
        public static NormeRex.Data.Pmc.Matrix1D<double> GetMatrix1D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum) {
            return pmc.GetMatrix<NormeRex.Data.Pmc.Matrix1D<double>, double>(izContainerNum, izMatrixNum);
        }
        public static NormeRex.Data.Pmc.Matrix2D<double> GetMatrix2D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum) {
            return pmc.GetMatrix<NormeRex.Data.Pmc.Matrix2D<double>, double>(izContainerNum, izMatrixNum);
        }
        public static NormeRex.Data.Pmc.Matrix3D<double> GetMatrix3D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum) {
            return pmc.GetMatrix<NormeRex.Data.Pmc.Matrix3D<double>, double>(izContainerNum, izMatrixNum);
        }

        /// <summary>
        /// Get a Position from the given container and matrix.  This function since performs all the error checking 
        /// once for the whole matrix, which otherwise has to be done for each access in the STDE functions.
        /// </summary>
        /// <param name="pmc"></param>
        /// <param name="izContainerNum">zero-based container index, must be less than pmc.NumContainers</param>
        /// <param name="izMatrixNum">zero-based matrix index, must be less than pmc.NumMatrices</param>
        /// <param name="izPosNum">zero-based position index, must be less than matrix.NumPositions</param>
        /// <returns></returns>
        public static TPosition GetPosition<TPosition, TMatrix, TData>(this Containers<TData> pmc,
                        int izContainerNum, int izMatrixNum, int izPosNum)
            where TPosition : class
            where TMatrix : class
            where TData : struct
            {
            var matrix = pmc.GetMatrix< TMatrix, TData>(izContainerNum, izMatrixNum);
            return matrix.GetPosition< TPosition, TMatrix, TData>(izPosNum);
        }
        /// <summary>
        /// The one-argument form has TData in its constraints but not in its parameters, so C#
        /// cannot infer it; callers must name all three type arguments.
        /// </summary>
        public static TPosition GetPosition<TPosition, TMatrix, TData>(this TMatrix matrix, int izPosNum)
            where TPosition : class
            where TMatrix : class
            {
            // An "as" cast gives null for a wrong type and also for a null matrix, so either case
            // ends in InvalidProgramException.
            var imatrix = matrix as IMatrix<TData>;
            if (imatrix == null) {
                throw new InvalidProgramException("Matrix is not an IMatrix<TData>.");
            }
            // Error messages report indices one-based; an izPosNum of 0 on a 96-position matrix is
            // shown as "WellIndex 1" against a valid range of 1->96.
            if (izPosNum < 0 || izPosNum >= imatrix.NumPositions )
            {
                throw new UserFriendlyMessageException("WellIndex " + (izPosNum + 1) + " is out of range (valid range 1->" + imatrix.NumPositions + ").");
            }
            // AsEnumerable() yields the matrix's positions as a sequence, and the cast fails with
            // null, not an exception, when the position type does not match TPosition.
            var lst = imatrix.AsEnumerable() as IEnumerable<TPosition>;
            if (lst == null) {
                throw new InvalidProgramException("Matrix is not a List<TPosition>.");
            }
            // ElementAt walks the sequence up to izPosNum when it is not an indexed list, so the
            // cost of each lookup can grow with the index.
            return lst.ElementAt(izPosNum);
        }
        public static NormeRex.Data.Pmc.Position1D<double> GetPosition1D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum, int izPosNum) {
            return pmc.GetPosition<NormeRex.Data.Pmc.Position1D<double>,NormeRex.Data.Pmc.Matrix1D<double>, double>(izContainerNum, izMatrixNum, izPosNum);
        }
        public static NormeRex.Data.Pmc.Position1D<double> GetPosition1D(this NormeRex.Data.Pmc.Matrix1D<double> matrix, int izPosNum) {
            return matrix.GetPosition< NormeRex.Data.Pmc.Position1D<double> , NormeRex.Data.Pmc.Matrix1D<double> , double>(izPosNum);
        }
        public static NormeRex.Data.Pmc.Position2D<double> GetPosition2D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum, int izPosNum) {
            return pmc.GetPosition<NormeRex.Data.Pmc.Position2D<double>, NormeRex.Data.Pmc.Matrix2D<double>, double>(izContainerNum, izMatrixNum, izPosNum);
        }
        public static NormeRex.Data.Pmc.Position2D<double> GetPosition2D(this NormeRex.Data.Pmc.Matrix2D<double> matrix, int izPosNum) {
            return matrix.GetPosition<NormeRex.Data.Pmc.Position2D<double>, NormeRex.Data.Pmc.Matrix2D<double>, double>(izPosNum);
        }
        public static NormeRex.Data.Pmc.Position3D<double> GetPosition3D(this NormeRex.Data.Pmc.Containers<double> pmc,
            int izContainerNum, int izMatrixNum, int izPosNum) {
            return pmc.GetPosition<NormeRex.Data.Pmc.Position3D<double>, NormeRex.Data.Pmc.Matrix3D<double>, double>(izContainerNum, izMatrixNum, izPosNum);
        }
    }
}
