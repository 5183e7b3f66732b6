using System;
using System.Collections.Generic;
using System.Linq;
using AssayRun;
using NormeRex.PlugIns.Interfaces;
using IAnalysisPlugIn = NormeRex.PlugIns.Interfaces.IAnalysisPlugIn;
using IAnalysisAdvice = NormeRex.PlugIns.Interfaces.IAnalysisAdvice;

namespace AssayPlugIns.Analysis
{
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, IAnalysisPlugIn, IAnalysisAdvice
    {
        #region Public Methods and Operators

        /// <summary>
        /// Groups the results together by type (standard, sample, etc.) with
        /// each type having its own group each.
        /// </summary>
        /// <param name="results">all the results from the analysis results of the run</param>
        /// <param name="type">the type to use for the matrix calculation</param>
        /// <param name="matrix">the matrix to use for the calculation</param>
        /// <param name="plateNum">which plate to combine for the results (-1 for all plates is not supported)</param>
        /// <returns>
        /// the result groups of <paramref name="type"/> on the plate
        /// </returns>
        public virtual IEnumerable<ResultEndpointGroup> GetResultEndpointGroups
        (
            ReportResults results, 
            int type, 
            int matrix, 
            int plateNum
        )
        {
            // Combining all plates is not handled; callers must pass a single plate number.
            if (plateNum == -1)
            {
                    throw new NotImplementedException();
            }

            var typesToIncludeInReport = new List<int> {type};

            var includedLookUpLayoutToMatrix =
                BuildIncludedRowToMatrixRowLookUp
                (
                    typesToIncludeInReport, 
                    plateNum
                );

            // A null lookup means no row-to-matrix mapping exists for this plate, so groups are
            // numbered 0 to count-1 in sample-group order.
            if (includedLookUpLayoutToMatrix == null)
            {
                // NOTHING IN THE LOOK UP -- RETURN ONE GROUP FOR EACH
                // SAMPLE GROUP OF THE TYPE
                var numSampleTypes =
                    GetSampleGroups(plateNum, typesToIncludeInReport, false).Count();

                for (var groupNum = 0; groupNum < numSampleTypes; groupNum++)
                {
                    // The results are produced lazily, so the plate lookup and the group count are
                    // only evaluated once enumeration starts.
                    yield return 
                    GetResultEndpointGroup
                    (
                        results[matrix], 
                        null, 
                        groupNum
                    );
                }
            }
            else
            {
                // With a lookup, only the group numbers it lists are produced, in the lookup's
                // order.
                foreach (var typeNum in includedLookUpLayoutToMatrix)
                {
                    yield return 
                    GetResultEndpointGroup
                    (
                        results[matrix], 
                        null, 
                        typeNum
                    );
                }
            }
        }

        #region GetSamplesWithDilutionFactorTable Analysis Advice

        IEnumerable<string> IAnalysisAdvice.GetTableDataForDilutionFactors
        (
            int plateNum,
            int transNumDilutionFactors,
            int sampleTypeWithDilutionFactors,
            List<int> typesToInclude
        )
        {
            var dilutionFactorData = GetTableDataForTransNum( transNumDilutionFactors );

            var dilutionFactorDataPerPlate = SplitStringTableByTypeAndContainer( 
                sampleTypeWithDilutionFactors, 
                dilutionFactorData ).ToArray();

            string[] dilutionFactorsForPlate = null;

            // A plate number beyond the split data leaves the array null, which makes every
            // matching group default to "1".
            if (plateNum < dilutionFactorDataPerPlate.Length)
            {
                dilutionFactorsForPlate = dilutionFactorDataPerPlate[plateNum];
            }

            foreach (var sampleGroup in GetSampleGroups(plateNum, typesToInclude, false))
            {
                if (sampleGroup.Item1.Id == sampleTypeWithDilutionFactors)
                {
                    // HAS 1 BASED INDEXING (NOT ZERO BASED)
                    var sampleGroupIndex =
                        sampleGroup.Item2;

                    // IF WE PASSED THE NUMBER OF PLATES, DEFAULT TO 1:1 DILUTION
                    if (dilutionFactorsForPlate == null)
                    {
                        yield return "1";
                        continue;
                    }

                    // Sample group numbers are 1-based, so an index equal to the array length is
                    // still valid; only larger indices fall back to a 1:1 dilution.
                    if (sampleGroupIndex > dilutionFactorsForPlate.Length)
                    {
                        yield return "1";
                        continue;
                    }

                    // Subtracting 1 maps the 1-based group number onto the 0-based array, so group
                    // 3 reads element 2.
                    var dilutionFactorForGroup =
                        dilutionFactorsForPlate[sampleGroupIndex - 1];

                    yield return dilutionFactorForGroup;
                }
                else
                {
                    // Groups of other types yield an empty string so the output keeps one entry
                    // per sample group, aligned with the report rows.
                    yield return "";
                }
            }
        }

        #endregion

        #region Get Analysis Advice

        IEnumerable<IEnumerable<string>> IAnalysisAdvice.GetMultiDilutionPositionsArray
        (
            List<int> typesToIncludeInReport,
            ReportResults results,
            int plateNum
        )
        {
            // Multi-dilution positions only have meaning when the layout uses a multi-dilution
            // group, so any other call is treated as a programming error.
            if (UsesMultiDilutionGroup == false)
            {
                throw new InvalidProgramException();
            }

            var layoutOriginal =
                GetLayoutOriginal(plateNum);

            var dilutionGroups =
                MultiDilutionGroupTuple;

            foreach (var sampleGroup in
                GetSampleGroups(plateNum, typesToIncludeInReport, false))
            {
                var type = sampleGroup.Item1.Id;
                if (type == multiDilutionGroupedTypeId)
                {
                    var groupNum = sampleGroup.Item2;
                    var positions = LayoutDetails.GetPositionsOfGroup
                    (
                        LayoutListPlatePositionsForReport,
                        type,
                        groupNum,
                        plateNum
                    );

                    var retVal = GetMultiDilutionRatiosForGroup
                    (
                        positions,
                        layoutOriginal,
                        dilutionGroups
                    );

                    yield return retVal;
                }
                else
                {
                    // Non-multi-dilution groups yield null so the output keeps one entry per
                    // sample group in the same order as GetSampleGroups.
                    yield return null;
                }
            }
        }

        #endregion

        /// <summary>
        /// Returns the dilution ratio ("1:factor") for each of the
        /// <paramref name="positions"/> from the dilution groups of its type
        /// </summary>
        /// <param name="positions">the layout positions of the group</param>
        /// <param name="layoutOriginal">the original layout of the plate</param>
        /// <param name="dilutionGroups">the dilution factor of each type</param>
        /// <returns>the dilution ratio of each position</returns>
        protected IEnumerable<string> GetMultiDilutionRatiosForGroup
        (
            IEnumerable<int> positions,
            List<LayoutDetails.Position> layoutOriginal,
            IEnumerable<Tuple<int, double>> dilutionGroups
        )
        {
            foreach (var position in positions)
            {
                // Positions index into the original layout, so every position must be within its
                // bounds.
                var typeId = layoutOriginal[position].Type;
                var ratio = string.Format
                (
                    "1:{0}",
                    dilutionGroups.Where(x => x.Item1 == typeId).First().Item2
                );

                yield return ratio;
            }
        }

        /// <summary>
        /// Returns the number of groups of <paramref name="type"/> on each
        /// plate of the run
        /// </summary>
        /// <param name="type">the sample type to count the groups of</param>
        /// <returns>the number of groups, one entry per plate</returns>
        public IEnumerable<int> GetNumGroupsOfTypePerPlate(int type)
        {
            var numPlates = GetNumPlates();
            // Yields one count per plate in plate order, so index n of the sequence is plate n.
            for (var plate = 0; plate < numPlates; plate++)
            {
                yield return GetNumGroupsOfType(type, plate);
            }
        }

        /// <summary>
        /// Flattens the <paramref name="results"/> into their endpoints,
        /// taking the replicates that have a value for groups with
        /// replicates and the group endpoint otherwise
        /// </summary>
        /// <param name="results">the result groups from the run</param>
        /// <returns>the endpoints of the groups</returns>
        public static IEnumerable<ResultEndpoint> GetIncludedEndpointsForMultipleGroupResults
        (
            IEnumerable<ResultEndpointGroup> results
        )
        {
            foreach (var resultGroup in results)
            {
                // Groups with replicates contribute each replicate that has a value instead of
                // their group endpoint; replicates without a value are dropped.
                if (resultGroup.HasReplicates)
                {
                    foreach (var resultsReplicate in resultGroup.Replicates)
                    {
                        var maybe = resultsReplicate;
                        if (maybe.HasValue)
                        {
                            yield return resultsReplicate;
                        }
                    }
                }
                else
                {
                    // Groups without replicates contribute their endpoint even if it has no value;
                    // GetResults filters those out later.
                    yield return resultGroup.Endpoint;
                }
            }
        }

        /// <summary>
        /// Returns the values of the endpoints in <paramref name="results"/>
        /// that have a value and are not NA
        /// </summary>
        /// <param name="results">the result groups from the run</param>
        /// <returns>the values of the included endpoints</returns>
        public static IEnumerable<double> GetResults
        (
            IEnumerable<ResultEndpointGroup> results
        )
        {
            foreach (var ep in GetIncludedEndpointsForMultipleGroupResults(results))
            {
                // NA endpoints are excluded as well as valueless ones, so the returned values can
                // be used directly in calculations.
                if (ep.HasValue && ep.IsNA() == false)
                {
                    yield return ep.Value;
                }
            }
        }

        #endregion
    }
}
