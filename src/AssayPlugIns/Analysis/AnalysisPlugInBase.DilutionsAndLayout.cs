/*
 * Builds sample and dilution information for one plate of an assay run, from the assay XML and the
 * plate layouts. Layouts come lazily from the run details, from a user layout or a CSV list. A
 * caller may later override the layout used for reports, while dilution types are always read from
 * the original layout by position index. Sample types are read once from the assay XML in a fixed
 * report order, and the multi-dilution type is added when the assay uses it. That order numbers
 * the sample groups (type, group 1..n), and those indices drive the name, colour, position and
 * dilution-factor helpers and the replicate reduction that drops unwanted dilution types.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.XPath;
using AssayRun;
using static AssayRun.LayoutDetails;
using AssayRunDetailsAssayUserDataLayoutType = NormeRex.Data.Xml.AssayRunDetailsAssayUserDataLayoutType;
using AssayRun.Utility;
using AssayPlugIns.Utility;
using XmlToExcel;
using System.Text.RegularExpressions;
using static MoreLinq.Extensions.GroupAdjacentExtension;

namespace AssayPlugIns.Analysis
{
    public abstract partial class AnalysisPlugInBase : AnalysisAdvice, NormeRex.PlugIns.Interfaces.IAnalysisPlugIn
    {
        /// <summary>
        /// Yields one sequence per sample group, in GetSampleGroups order. Each sequence holds the
        /// distinct multi-dilution factors, as strings, of the dilution types found at the group's
        /// positions. Positions come from the report layout but are looked up in the original
        /// layout, so the two layouts must share position indexing.
        /// </summary>
        protected IEnumerable<IEnumerable<string>> GetMultiDilutionGroupFactors(List<int> typesToIncludeInReport, AssayRun.ReportResults results, int plateNum)
        {
            var layoutOriginal = this.GetLayoutOriginal(plateNum);
            foreach (var sampleGroup in this.GetSampleGroups(plateNum, typesToIncludeInReport))
            {
                var res = this.GetMultiDilutionFactorsForGroup(this.GetAllPositionIdsForGroup(sampleGroup, plateNum), layoutOriginal, this.MultiDilutionGroupTuple);
                yield return res;
            }
        }


        /// <summary>
        /// Pairs of dilution Id and factor from the assay's MultiDilutionGroup Dilution elements.
        /// The cached value is the deferred query, not a list, so each enumeration reads the XML
        /// again. A missing Id or Factor attribute throws when the query is enumerated.
        /// </summary>
        public IEnumerable<Tuple<int, double>> MultiDilutionGroupTuple
        {
            get
            {
                if (multiDilutionGroupTuple == null)
                {
                    multiDilutionGroupTuple = from dil in this.XDocumentAssay.XPathSelectElements("/assay/Layouts/MultiDilutionGroup/Dilution")
                                              select new Tuple<int, double>(
                                                       int.Parse(dil.Attribute("Id").Value),
                                                       double.Parse(dil.Attribute("Factor").Value)
                                                       );
                }
                return multiDilutionGroupTuple;
            }
            set
            {
                multiDilutionGroupTuple = value;
            }
        }

        /// <summary>
        /// Maps each distinct layout type at the given positions to its factor. For example, types
        /// 5, 5, 6 with groups (5, 10) and (6, 100) yield "10" then "100". A type with no matching
        /// Id makes First throw.
        /// </summary>
        private IEnumerable<string> GetMultiDilutionFactorsForGroup(IEnumerable<int> positions, List<Position> layoutOriginal, IEnumerable<Tuple<int, double>> dilutionGroups)
        {
            var dilutionFactorsForGroup = from ix in positions select layoutOriginal[ix].Type;
            var res = dilutionFactorsForGroup.Distinct();
            foreach (var type in res)
            {
                var tt = dilutionGroups.First(x => x.Item1 == type).Item2;
                yield return tt.ToString();
            }
        }

        /// <summary>
        /// Reduces each group of the input matrix to a single value by dropping replicates that are
        /// not the kept dilution type. It may only be called when the assay uses a multi-dilution
        /// group or keeps one type only; otherwise it throws.
        /// </summary>
        protected void RemoveRedundantDilutionTypes(Matrix input, Matrix output, int plateNum)
        {
            if (!this.UsesMultiDilutionGroup && !this.MultiDilutionKeepOneTypeOnly)
            {
                throw new InvalidProgramException();
            }
            var layoutOriginal = this.GetLayoutOriginal(plateNum);

            this.PopulateMatrixAsSimpleTransformWithoutReplicates(
                input,
                output,
                (sampleType, groupNum, inputGroup, numberFormattingOptions) => this.RemoveRedundantDilutionTypes(layoutOriginal, sampleType, groupNum, inputGroup, numberFormattingOptions, plateNum),
                plateNum: plateNum
                );
        }

        /// <summary>
        /// Looks up the positions of one plate in the original layout, never in the overridden one,
        /// so that the layout types there are the dilution types.
        /// </summary>
        private List<Position> GetLayoutOriginal(int plateNum)
        {
            var _layoutListPlatePositionsOriginal = this.LayoutListPlatePositionsOriginal;
            var layoutOriginal = _layoutListPlatePositionsOriginal
                .GetPositionsForPlate(plateNum);
            return layoutOriginal;
        }

        /// <summary>
        /// The order of checks decides the result. A group without replicates becomes NA. The
        /// below-calibrators override, when enabled, can answer with a label. A group where no
        /// replicate has a value becomes a combined label. Only a group of the multi-dilution type
        /// is filtered by dilution type; any other type becomes the plain replicate mean.
        /// </summary>
        private ResultEndpointGroup RemoveRedundantDilutionTypes(List<Position> layoutOriginal, int sampleType, int groupNum,
                    ResultEndpointGroup inputGroup, NumberFormattingOptions numberFormattingOptions, int plateNum)
        {
            //strip out replicates with dilution type XX rep reps (ie mgXX->xx)
            //NA mean of replicates

            if (!inputGroup.HasReplicates)
            {
                return ResultEndpointGroup.CreateNA();
            }

            ResultEndpointGroup resultEndpointGroupLabel;

            if (this.ApplyLessThanCalibratorsOverrideType)
            {
                if (this.TestWhetherOverrideTypeIsLessThanCalibrator(
                    layoutOriginal, sampleType,
                    groupNum, inputGroup, out resultEndpointGroupLabel, plateNum))
                {
                    return resultEndpointGroupLabel;
                }
            }

            // True when at least one replicate has a numeric value; false means every replicate
            // carries only a text label.
            var resultWithAllDilutionTypesRemoved = inputGroup.Replicates.Where(x => x.HasValue).Any();

            if (!resultWithAllDilutionTypesRemoved)
            {
                return this.LabelForAllReplicatesRemoved(inputGroup);
            }


            if (sampleType == multiDilutionGroupedTypeId)
            {
                return GetResultForMultDilutionGroupWithSomeReplicatesRemoved(
                    layoutOriginal, sampleType, groupNum,
                    inputGroup, numberFormattingOptions,
                    plateNum);
            }
            else
            {
                return CalculateMeanOfReplicates(inputGroup, numberFormattingOptions);
            }
        }

        /// <summary>
        /// Keeps the replicates whose dilution type is the override type, whether or not they hold
        /// values. It reports a label only when all kept replicates share one reported text and
        /// that text is the below-calibrators or the below-curve text. In any other case, including
        /// no kept replicates, the label is null and the method returns false.
        /// </summary>
        private bool TestWhetherOverrideTypeIsLessThanCalibrator(List<Position> layoutOriginal, int sampleType, int groupNum, ResultEndpointGroup inputGroup, out ResultEndpointGroup resultEndpointGroupLabel, int plateNum)
        {
            int[] dilutionTypeForGroup;
            int numReps = this.SetupDilutionTypesForGroup(layoutOriginal, sampleType, groupNum, inputGroup, out dilutionTypeForGroup, plateNum);
            var resultsToKeep = this.GetResultEndpointsToKeep(inputGroup, numReps, dilutionTypeForGroup, this.LessThanCalibratorsOverrideType);
            var distinct = resultsToKeep.Select(x => x.ReportedResult).Distinct().ToArray();
            if (distinct.Length == 1)
            {
                if (distinct[0] == MantaFit.TextBelowCalibrators)
                {
                    resultEndpointGroupLabel = CreateResultEndpointGroupLabel(MantaFit.TextBelowCalibrators);
                    return true;
                }
                if (distinct[0] == MantaFit.TextBelowCurve)
                {
                    resultEndpointGroupLabel = CreateResultEndpointGroupLabel(MantaFit.TextBelowCurve);
                    return true;
                }
            }
            resultEndpointGroupLabel = null;
            return false;
        }

        /// <summary>
        /// A replicate with a numeric value never counts as below calibrators, whatever its
        /// reported text says.
        /// </summary>
        bool IsReplicateLabelledAsBelowCalibrators(ResultEndpoint resultEndpoint)
        {
            if (resultEndpoint.HasValue)
            {
                return false;
            }
            if (resultEndpoint.ReportedResult == MantaFit.TextBelowCalibrators)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Averages only the numeric replicates of the configured keep type. For example, values 4
        /// and 6 on the keep type and 40 on another type give 5. If no keep-type replicate has a
        /// value, it falls back to the mean of all replicates and passes that through
        /// QualifyDilutionResultIfRequired.
        /// </summary>
        ResultEndpointGroup GetResultForMultDilutionGroupWithSomeReplicatesRemoved(List<Position> layoutOriginal, int sampleType, int groupNum,
                                                                                    ResultEndpointGroup inputGroup, NumberFormattingOptions numberFormattingOptions,
                                                                                    int plateNum)
        {
            int[] dilutionTypeForGroup;
            int numReps = this.SetupDilutionTypesForGroup(layoutOriginal, sampleType, groupNum, inputGroup, out dilutionTypeForGroup,plateNum);

            var result = this.GetResultValuesToKeep(inputGroup, numReps, dilutionTypeForGroup, this.MultiDilutionKeepTypeToKeep);
            if (result.Any())
            {
                return new ResultEndpointGroup(result.Average(), numberFormattingOptions);
            }

            var ret = CalculateMeanOfReplicates(inputGroup, numberFormattingOptions);
            ret = QualifyDilutionResultIfRequired(ret);
            return ret;
        }

        /// <summary>
        /// Returns the given group as it received it, whether or not its endpoint has a value.
        /// </summary>
        static ResultEndpointGroup QualifyDilutionResultIfRequired(ResultEndpointGroup result)
        {
            if (result.Endpoint.HasValue)
            {
            }
            return result;
        }

        /// <summary>
        /// Builds an array aligned with inputGroup.Replicates: entry ix is the original-layout type
        /// of the group's ix-th report-layout position. It returns the replicate count. If the
        /// layout's position count differs from the replicate count, it throws, because the index
        /// alignment would not hold.
        /// </summary>
        int SetupDilutionTypesForGroup(List<Position> layoutOriginal, int sampleType, int groupNum, ResultEndpointGroup inputGroup, out int[] dilutionTypeForGroup, int plateNum)
        {
            var positionsOfGroup = this.LayoutListPlatePositionsForReport.GetPositionsOfGroup(sampleType, groupNum, plateNum).ToArray();
            int numReps = positionsOfGroup.Count();
            if (numReps != inputGroup.Replicates.Count())
            {
                throw new InvalidProgramException();
            }
            dilutionTypeForGroup = new int[numReps];
            for (int ix = 0; ix < numReps; ix++)
            {
                dilutionTypeForGroup[ix] = layoutOriginal[positionsOfGroup[ix]].Type;
            }

            return numReps;
        }

        /// <summary>
        /// Picks the numeric values of replicates whose dilution type equals typeToKeep. Replicates
        /// without a value are skipped, so the list can be empty even when matching positions
        /// exist.
        /// </summary>
        List<double> GetResultValuesToKeep(ResultEndpointGroup inputGroup, int numReps, int[] dilutionTypeForGroup, int typeToKeep)
        {
            var wellsToKeepIndex = new List<double>();
            for (int ix = 0; ix < numReps; ix++)
            {
                ResultEndpoint result = inputGroup.Replicates[ix];
                if (result.HasValue)
                {
                    if (dilutionTypeForGroup[ix] == typeToKeep)
                    {
                        wellsToKeepIndex.Add(result.Value);
                    }
                }
            }
            return wellsToKeepIndex;
        }

        /// <summary>
        /// Same selection by dilution type as GetResultValuesToKeep, but it keeps whole endpoints,
        /// including ones without a value, so that their reported labels can be inspected.
        /// </summary>
        List<ResultEndpoint> GetResultEndpointsToKeep(ResultEndpointGroup inputGroup, int numReps, int[] dilutionTypeForGroup, int typeToKeep)
        {
            var wellsToKeepIndex = new List<ResultEndpoint>();
            for (int ix = 0; ix < numReps; ix++)
            {
                ResultEndpoint result = inputGroup.Replicates[ix];
                if (dilutionTypeForGroup[ix] == typeToKeep)
                {
                    wellsToKeepIndex.Add(result);
                }
            }
            return wellsToKeepIndex;
        }


        /// <summary>
        /// Virtual so derived plug-ins can change how a text-only group result is built.
        /// </summary>
        protected virtual ResultEndpointGroup CreateResultEndpointGroupLabel(string label)
        {
            return new ResultEndpointGroup(label);
        }

        /// <summary>
        /// Merges the distinct reported labels of a group with no numeric replicates. One label is
        /// used as is. Two labels where one is NATEXT yield the other one, e.g. {NATEXT, "&lt;X"}
        /// gives "&lt;X". Otherwise the configured carry-through label is used if any replicate has
        /// it, else "?".
        /// </summary>
        ResultEndpointGroup LabelForAllReplicatesRemoved(ResultEndpointGroup inputGroup)
        {
            var repLabels = inputGroup.Replicates.Select(x => x.ReportedResult).Distinct();
            var arrayRepLabels = repLabels as string[] ?? repLabels.ToArray();

            if (arrayRepLabels.Count() == 1)
            {
                return CreateResultEndpointGroupLabel(arrayRepLabels.First());
            }

            if (arrayRepLabels.Count() == 2)
            {
                if (arrayRepLabels.Contains(ResultEndpoint.NATEXT))
                {
                    var otherLabel = arrayRepLabels.First(x => x != ResultEndpoint.NATEXT);
                    return CreateResultEndpointGroupLabel(otherLabel);
                }
            }

            if (!string.IsNullOrEmpty(this.AmbiguousLabelCarryThrough))
            {
                if (arrayRepLabels.Contains(this.AmbiguousLabelCarryThrough))
                {
                    return CreateResultEndpointGroupLabel(this.AmbiguousLabelCarryThrough);
                }
            }

            return CreateResultEndpointGroupLabel("?");
        }

        /// <summary>
        /// Fills a matrix with concentrations multiplied by each position's dilution factor, in
        /// original-layout order. A position whose type is a multi-dilution Id gets that Id's
        /// factor; every other position gets 1. For example, with (5, 10), a type-5 well is
        /// multiplied by 10. It throws unless the assay uses a multi-dilution group.
        /// </summary>
        protected void ApplyDilutionFactorsByPosition(Matrix matrixConc, Matrix matrixDilutionFactorsByPosition, int plateNum)
        {
            if (!this.UsesMultiDilutionGroup)
            {
                throw new InvalidProgramException();
            }

            var dilutionGroups = this.MultiDilutionGroupTuple;
            var mergedTypes = dilutionGroups.Select(x => x.Item1);
            var _layoutListPlatePositionsOriginal = this.LayoutListPlatePositionsOriginal;
            var layoutOriginal = _layoutListPlatePositionsOriginal
                .GetPositionsForPlate(plateNum);
            var positionsWithDilutionFlag = layoutOriginal.Select(x => new { Position = x, IsDilution = mergedTypes.Contains(x.Type) });
            var dilutionFactors = positionsWithDilutionFlag.Select(x => x.IsDilution ? Convert.ToDouble(dilutionGroups.First(group => group.Item1 == x.Position.Type).Item2) : 1d);
            PopulateMatrixWithFactorsAppliedByPosition(matrixConc, matrixDilutionFactorsByPosition, dilutionFactors.ToArray(), plateNum);
        }

        /// <summary>
        /// Parses the dilution-factor strings of the given transform and sample type into numbers.
        /// Empty or unparsable entries become 1, and the query stays deferred until enumerated.
        /// </summary>
        protected IEnumerable<double> GetDilutionFactors(int transNumDilutionFactors, int sampleTypeWithDilutionFactors, int plateNum, List<int> typesToInclude = null)
        {
            var dilutionFactors = GetDilutionFactorsAsString(plateNum, transNumDilutionFactors, sampleTypeWithDilutionFactors, typesToInclude)
                .Select(s => ConvertDilutionFactorString(s));
            return dilutionFactors;
        }

        /// <summary>
        /// Restricts both the factor source and the included types to UNKNOWN, so the result has
        /// one factor per unknown group, in group order.
        /// </summary>
        protected IEnumerable<double> GetDilutionFactorsUnknownsOnly(int transNumDilutionFactors, int plateNum)
        {
            return this.GetDilutionFactors(transNumDilutionFactors, UNKNOWN, plateNum, new List<int> { UNKNOWN });
        }

        /// <summary>
        /// A transform number of -1 means no dilution-factor transform, and the result is then
        /// null; ApplyDilutionFactorToUnknown checks the same -1 before it indexes the array.
        /// </summary>
        protected double[] GetDilutionFactorsOfUnknowns(int transNumDilutionFactors, int plateNum)
        {
            double[] dilutionFactorsOfUnknowns = null;
            if (transNumDilutionFactors != -1)
            {
                dilutionFactorsOfUnknowns = this.GetDilutionFactorsUnknownsOnly(transNumDilutionFactors, plateNum).ToArray();
            }
            return dilutionFactorsOfUnknowns;
        }

        /// <summary>
        /// Parses with the invariant culture and accepts exponents and thousands separators, so
        /// "1,000" gives 1000 and "1e3" gives 1000. Null, empty or unparsable text gives factor 1,
        /// leaving the value unchanged.
        /// </summary>
        double ConvertDilutionFactorString(string s)
        {
            if (!string.IsNullOrEmpty(s))
            {
                double value;
                if (double.TryParse(s, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out value))
                {
                    return value;
                }
            }
            return 1;
        }

        /// <summary>
        /// Multiplies result in place only for UNKNOWN samples when a dilution transform is set.
        /// groupNum is 1-based, so group 3 uses dilutionFactorsOfUnknowns[2]; the array must hold
        /// at least groupNum entries.
        /// </summary>
        protected void ApplyDilutionFactorToUnknown(int transNumDilutionFactors, double[] dilutionFactorsOfUnknowns, SampleType sampleType, int groupNum, ref double result)
        {
            if (sampleType.Id == UNKNOWN)
            {
                if (transNumDilutionFactors != -1)
                {
                    result = result * dilutionFactorsOfUnknowns[groupNum - 1];
                }
            }
        }

        protected bool DilutionColumnInGroupTable { get => iq; private set => iq = value; }

        /// <summary>
        /// Averages the numeric replicates of inputGroup whose positions belong to the given
        /// multi-dilution group in the original layout. Replicates are matched to positions by
        /// index in inputGroup.Positions. It returns false with result 0 when the group has no
        /// positions, none of them overlap, or no overlapping replicate has a value.
        /// </summary>
        bool GetValueOfMultiDilutionGroup(int sampleTypeMultiDilution, int groupNumForType, ResultEndpointGroup inputGroup, int plateNum, out double result)
        {
            var positionsOfMultiDilutionGroup = this.LayoutListPlatePositionsOriginal
                .GetPositionsOfGroup(sampleTypeMultiDilution, groupNumForType, plateNum).ToArray();
            if (inputGroup.Positions != null)
            {
                var indexes = inputGroup.Positions.Where(ix => positionsOfMultiDilutionGroup.Contains(ix)).ToArray();
                if (indexes.Any())
                {
                    var replicates = inputGroup.Replicates.Where((x, ix) => indexes.Contains(inputGroup.Positions[ix]));
                    if (replicates.Any())
                    {
                        var hasValue = replicates.Where(x => x.HasValue);
                        if (hasValue.Any())
                        {
                            result = hasValue.Select(x => x.Value).Average();
                            return true;
                        }
                    }
                }
            }

            result = 0;
            return false;
        }

        /// <summary>
        /// Looks the type up through GetSampleTypes(false), so only the fixed report list is
        /// searched, and an absent Id throws.
        /// </summary>
        public string GetSampleTypeName(int typeId)
        {
            return this.GetSampleType(typeId).Name;
        }

        /// <summary>
        /// Always appends the group number, e.g. type "Std" group 2 gives "Std2", unlike the
        /// protected GetSampleName, which can drop it.
        /// </summary>
        public string GetSampleName(int typeId, int groupNum)
        {
            return $"{this.GetSampleType(typeId).Name}{groupNum}";
        }

        /// <summary>
        /// Treated as false when the run details do not specify the flag.
        /// </summary>
        public bool IsMultipleLayout
        {
            get
            {
                var userData = this.AssayRunDetails.Assay.UserData;
                if (userData.Layout.IsMultipleSpecified)
                {
                    return userData.Layout.IsMultiple;
                }
                return false;
            }
        }

        /// <summary>
        /// Every report-facing count and position lookup goes through this property, so once an
        /// override is set, those lookups use it instead of the original layout.
        /// </summary>
        public List<PlatePositions> LayoutListPlatePositionsForReport
        {
            get
            {
                if (_isLayoutOverriden)
                {
                    return this.LayoutListPlatePositionsOverriden;
                }
                return this.LayoutListPlatePositionsOriginal;
            }
        }

        /// <summary>
        /// Built once on first use and then cached. A user-defined layout is used only for a
        /// multiple layout whose type is User; any other case parses the CSV layout data.
        /// </summary>
        public List<PlatePositions> LayoutListPlatePositionsOriginal
        {
            get
            {
                if (_layoutListPlatePositionsOriginal == null)
                {
                    if (this.IsMultipleLayout &&
                        this.AssayRunDetails.Assay.UserData.Layout.Type == AssayRunDetailsAssayUserDataLayoutType.User)
                    {
                        _layoutListPlatePositionsOriginal = LayoutDetails.FromUserLayout(this.AssayRunDetails.Assay.UserData.Layout.UserLayout);
                    }
                    else
                    {
                        _layoutListPlatePositionsOriginal = LayoutDetails.FromCsvList(this.AssayRunDetails.Assay.UserData.Layout.Data);
                    }
                }
                return _layoutListPlatePositionsOriginal;
            }
        }

        /// <summary>
        /// Setting marks the layout as overridden, even when the value is null. Reading throws
        /// before any set, and also after a null set.
        /// </summary>
        public List<PlatePositions> LayoutListPlatePositionsOverriden
        {
            get
            {
                if (!_isLayoutOverriden)
                {
                    throw new InvalidProgramException("Layout not overriden");
                }
                if (_layoutListPlatePositionsOverriden == null)
                {
                    throw new InvalidProgramException();
                }
                return _layoutListPlatePositionsOverriden;
            }
            set
            {
                _isLayoutOverriden = true;
                _layoutListPlatePositionsOverriden = value;
            }
        }

        /// <summary>
        /// Containers are counted as plates here, so both methods give the same number.
        /// </summary>
        protected int GetNumContainers()
        {
            return this.GetNumPlates();
        }

        /// <summary>
        /// One entry per plate in the report layout; plate numbers used elsewhere run from 0 to
        /// this count minus 1.
        /// </summary>
        protected int GetNumPlates()
        {
            return this.LayoutListPlatePositionsForReport.Count;
        }

        protected int GetNumGroupsOfType(int type, int plateNum)
        {
            // Unused positions make no sample group (the layout's count refuses the unused type).
            if (type == LayoutDetails.UnusedType)
                return 0;
            return this.LayoutListPlatePositionsForReport.GetNumGroupsOfType(type, plateNum);
        }

        protected int GetNumReplicatesOfGroup(int type, int group, int plateNum)
        {
            return this.LayoutListPlatePositionsForReport.GetNumReplicatesOfGroup(type, group, plateNum);
        }

        /// <summary>
        /// Counts plates that have at least one group of the type. For example, with per-plate
        /// counts [0, 2, 0], 3 - 2 = 1, so the type is on one plate and plateNum is 1. Otherwise
        /// plateNum is -1.
        /// </summary>
        protected bool DoesTypeOnlyAppearOnOnePlate(int type, out int plateNum)
        {
            var numPlates = this.GetNumPlates();
            var cntPlatesWithoutTypeInList = this.GetNumGroupsOfTypeForEachPlate(type).Count(x => x == 0);
            if (numPlates - cntPlatesWithoutTypeInList == 1)
            {
                plateNum = this.GetNumGroupsOfTypeForEachPlate(type).IndexWhere(x => x != 0);
                return true;
            }
            plateNum = -1;
            return false;
        }

        /// <summary>
        /// Lazily yields the group count of the type for plate 0 up to the last plate, in order.
        /// </summary>
        protected IEnumerable<int> GetNumGroupsOfTypeForEachPlate(int type)
        {
            var numPlates = this.GetNumPlates();
            for (int plateNo = 0; plateNo < numPlates; plateNo++)
            {
                var x = this.GetNumGroupsOfType(type, plateNo);
                yield return x;
            }
        }

        protected bool AreAllGroupsOfTypeSinglet(int type, int plateNum)
        {
            // Unused positions make no groups, so they never hold a group of several replicates.
            if (type == LayoutDetails.UnusedType)
                return true;
            return this.LayoutListPlatePositionsForReport.AreAllGroupsOfTypeSinglet(type, plateNum);
        }

        /// <summary>
        /// Delegates to the report layout, so an override changes the answer.
        /// </summary>
        protected bool IsTypeOnlyTypeUsed(int type, int plateNum)
        {
            return this.LayoutListPlatePositionsForReport.IsTypeOnlyTypeUsed(type, plateNum);
        }

        /// <summary>
        /// Positions of a group in the report layout; group numbers are 1-based, as produced by
        /// GetSampleGroups.
        /// </summary>
        protected IEnumerable<int> GetPositionsOfGroup(int type, int group, int plateNum)
        {
            return this.LayoutListPlatePositionsForReport.GetPositionsOfGroup(type, group, plateNum);
        }

        protected int[] GetAllPositionIdsForGroup(int typeId, int groupNum, int plateNum)
        {
            return this.GetPositionsOfGroup(typeId, groupNum, plateNum).ToArray();
        }

        protected int[] GetAllPositionIdsForGroup(SampleType sampleType, int groupNum, int plateNum)
        {
            return this.GetAllPositionIdsForGroup(sampleType.Id, groupNum, plateNum);
        }

        protected int[] GetAllPositionIdsForGroup(Tuple<SampleType, int> sample, int plateNum)
        {
            return this.GetAllPositionIdsForGroup(sample.Item1, sample.Item2, plateNum);
        }

        /// <summary>
        /// Checks only the types in the fixed report list.
        /// </summary>
        protected bool AreAllGroupsSinglet(int plateNum)
        {
            // Each type passes when every one of its groups on the plate has a single replicate.
            return this.GetSampleTypes(false).All(sampleType => this.AreAllGroupsOfTypeSinglet(sampleType.Id, plateNum));
        }

        /// <summary>
        /// A null filter keeps every type in the fixed report order; otherwise the filter only
        /// removes types and keeps that order.
        /// </summary>
        public IEnumerable<SampleType> GetSampleTypes(List<int> typesToInclude)
        {
            var ret = this.GetSampleTypes();
            if (typesToInclude != null)
            {
                ret = ret.Where(x => typesToInclude.Contains(x.Id));
            }
            return ret;
        }

        /// <summary>
        /// Without includeUnused it yields a fixed sequence of Ids, and that order sets the order
        /// of sample groups, names and indices in reports. Each Id must exist in SampleTypes, or
        /// First throws while enumerating. With includeUnused it yields the assay's types in XML
        /// order instead.
        /// </summary>
        public IEnumerable<SampleType> GetSampleTypes(bool includeUnused = false)
        {
            if (!includeUnused)
            {
                yield return this.SampleTypes.First(x => x.Id == 0);
                yield return this.SampleTypes.First(x => x.Id == 100);
                yield return this.SampleTypes.First(x => x.Id == 200);
                yield return this.SampleTypes.First(x => x.Id == 300);
                yield return this.SampleTypes.First(x => x.Id == 400);
                yield return this.SampleTypes.First(x => x.Id == 500);
                yield return this.SampleTypes.First(x => x.Id == 600);
                yield return this.SampleTypes.First(x => x.Id == 700);
                yield return this.SampleTypes.First(x => x.Id == 800);
                yield return this.SampleTypes.First(x => x.Id == 900);
                yield return this.SampleTypes.First(x => x.Id == 1000);
                yield return this.SampleTypes.First(x => x.Id == 1100);
                yield return this.SampleTypes.First(x => x.Id == 1200);
                yield return this.SampleTypes.First(x => x.Id == 1300);
                yield return this.SampleTypes.First(x => x.Id == 1400);
                yield return this.SampleTypes.First(x => x.Id == 1500);
                yield return this.SampleTypes.First(x => x.Id == 1600);
                yield return this.SampleTypes.First(x => x.Id == 1700);
                yield return this.SampleTypes.First(x => x.Id == 1800);
                yield return this.SampleTypes.First(x => x.Id == 1900);
                yield return this.SampleTypes.First(x => x.Id == multiDilutionGroupedTypeId);
                yield return this.SampleTypes.First(x => x.Id == UNKNOWN);
                yield return this.SampleTypes.First(x => x.Id == BLANK);
                yield return this.SampleTypes.First(x => x.Id == UNUSED);
                yield return this.SampleTypes.First(x => x.Id == STANDARD);
                yield return this.SampleTypes.First(x => x.Id == CONTROL);
                yield return this.SampleTypes.First(x => x.Id == 10);
                yield return this.SampleTypes.First(x => x.Id == 8);
                yield return this.SampleTypes.First(x => x.Id == 7);
                yield return this.SampleTypes.First(x => x.Id == 9);
                yield return this.SampleTypes.First(x => x.Id == 11);
                yield return this.SampleTypes.First(x => x.Id == 12);
                yield return this.SampleTypes.First(x => x.Id == 13);
                yield return this.SampleTypes.First(x => x.Id == 14);
                yield return this.SampleTypes.First(x => x.Id == 6);
                yield return this.SampleTypes.First(x => x.Id == 15);
            }
            else
            {
                foreach (var type in this.SampleTypes)
                {
                    yield return type;
                }
            }
        }

        // The assay's sample types, apart from the run's samples (sampleTypes, which SplitStringTableByTypeAndContainer
        // fills and reads by their usage and container)
        List<SampleType> assaySampleTypes;

        /// <summary>
        /// Filled on first access by SetupSampleTypes and reused after that.
        /// </summary>
        List<SampleType> SampleTypes
        {
            get
            {
                if (assaySampleTypes == null)
                {
                    SetupSampleTypes();
                }
                return assaySampleTypes;
            }
        }

        /// <summary>
        /// Reads every child element of SampleTypes; each one must carry Id, Name and Colour
        /// attributes or parsing throws. When the assay uses a multi-dilution group, one more type
        /// with multiDilutionGroupedTypeId is appended, named and coloured from the element at
        /// xpathMultiDilutionGroup.
        /// </summary>
        private void SetupSampleTypes()
        {
            var xmlSampleTypes = this.XDocumentAssay.XPathSelectElements("//assay/Layouts/SampleTypes/*");
            assaySampleTypes = new List<SampleType>();
            foreach (var xtype in xmlSampleTypes)
            {
                assaySampleTypes.Add(
                    new SampleType()
                    {
                        Id = int.Parse(xtype.Attribute("Id").Value),
                        Name = xtype.Attribute("Name").Value,
                        Colour = xtype.Attribute("Colour").Value
                    }
                );
            }
            if (this.UsesMultiDilutionGroup)
            {
                var xmlSampleType = this.XDocumentAssay.XPathSelectElement(xpathMultiDilutionGroup);
                assaySampleTypes.Add(
                    new SampleType()
                    {
                        Id = multiDilutionGroupedTypeId,
                        Name = xmlSampleType.Attribute("Name").Value,
                        Colour = xmlSampleType.Attribute("Colour").Value
                    }
                );
            }
        }

        /// <summary>
        /// Searches all assay types, not only the report list; an unknown type throws.
        /// </summary>
        public string GetColourForType(int type)
        {
            return SampleTypes.Where(x => x.Id == type).First().Colour;
        }

        /// <summary>
        /// Renders the name rows after the first one as HTML cells, and sets
        /// DilutionColumnInGroupTable. Each row must start with "Dilution" or it throws. The other
        /// names are grouped by their text before the first '_'. For example, with layoutWidth 12,
        /// "A_1", "A_2", "B_1" give "&lt;td&gt;A_1&lt;/td&gt;&lt;td colspan=12&gt;B_1&lt;/td&gt;",
        /// while a single group gives one cell with colspan 13.
        /// </summary>
        protected IEnumerable<IEnumerable<string>> GetPositionsAsGroup(List<int> typesToIncludeInReport, int layoutWidth, int plateNum)
        {
            var positions = this.GetNameGroup(typesToIncludeInReport, plateNum);
            foreach (var rowPositions in positions.Skip(1))
            {
                this.DilutionColumnInGroupTable = true;
                if (rowPositions.ElementAt(0) != "Dilution")
                {
                    throw new InvalidProgramException();
                }
                var replicates = rowPositions.Skip(1).GroupAdjacent(rowName =>
                     {
                         var token = rowName.Split('_');
                         return token[0];
                     }).ToArray();

                string cols;
                if (replicates.Length == 1)
                {
                    cols = $"<td colspan={layoutWidth + 1}>{replicates[0].ToArray()[0]}</td>";
                }
                else
                {
                    cols = $"<td>{replicates[0].ToArray()[0]}</td>";
                    foreach (var rep in replicates.Skip(1))
                    {
                        cols += $"<td colspan={layoutWidth}>{rep.ToArray()[0]}</td>";
                    }
                }
                var row = $"{cols}";
                yield return new[] { row };
            }
        }

        /// <summary>
        /// Clears DilutionColumnInGroupTable. For each position, ordered by row and then column, it
        /// yields the index of its (type, group) in the GetSampleGroups sequence, so the indices
        /// match the order of names from GetDefaultSampleNames.
        /// </summary>
        protected IEnumerable<IEnumerable<int>> GetPositionIdsAsGroup(int plateNum, List<int> typesToIncludeInReport = null)
        {
            this.DilutionColumnInGroupTable = false;
            var layout = this.LayoutListPlatePositionsForReport.GetPositionsForPlate(plateNum);
            var positions = layout
                .OrderBy(x => x.Row).ThenBy(x => x.Column);
            var typeAndGroups = GetSampleGroups(plateNum, typesToIncludeInReport);
            foreach (var position in positions)
            {
                var typeGroup = typeAndGroups.IndexWhere(x => x.Item1.Id == position.Type && x.Item2 == position.Group);
                yield return new[] { typeGroup };
            }
        }

        /// <summary>
        /// Yields one colour name per position, in row-then-column order. Positions whose type and
        /// group are not among the included groups get "Black".
        /// </summary>
        public IEnumerable<string> GetSampleColoursAsNames(int plateNum, List<int> typesToInclude = null)
        {
            var layout = this.LayoutListPlatePositionsForReport.GetPositionsForPlate(plateNum);
            var positions = layout.OrderBy(x => x.Row).ThenBy(x => x.Column);
            var typeAndGroups = GetSampleGroups(plateNum, typesToInclude);
            foreach (var position in positions)
            {
                var temp = typeAndGroups.Where(x => x.Item1.Id == position.Type && x.Item2 == position.Group);
                if (temp.Any())
                {
                    yield return ConvertHtmlColourStringToColourName(temp.First().Item1.Colour);
                }
                else
                {
                    yield return "Black";
                }
            }
        }

        /// <summary>
        /// A value starting with "#" is matched without regard to case against the listed codes, so
        /// "#7DFFFF" gives "Cyan", and any unlisted code gives "Black". Any other value is returned
        /// unchanged, on the assumption that it is already a name.
        /// </summary>
        public static string ConvertHtmlColourStringToColourName(string htmlColour)
        {
            if (htmlColour.StartsWith("#"))
            {
                switch (htmlColour.ToLower())
                {
                    case "#7dffff":
                        return "Cyan";
                    case "#fefccf":
                        return "Yellow";
                    case "#ffd080":
                        return "Orange";
                    case "#ff80ff":
                        return "Magenta";
                    case "#e1e1e1":
                        return "Gray";
                    default:
                        return "Black";
                }
            }
            return htmlColour;
        }

        /// <summary>
        /// One name per sample group, in the same order as GetSampleGroups, so names line up with
        /// group indices.
        /// </summary>
        public IEnumerable<string> GetDefaultSampleNames(List<int> typesToInclude, int plateNum)
        {
            foreach (var typeGroup in this.GetSampleGroups(plateNum, typesToInclude))
            {
                yield return this.GetSampleName(typeGroup.Item1, typeGroup.Item2, plateNum);
            }
        }

        /// <summary>
        /// A group 1 with no group 2 of its type on the plate is named by the type alone, e.g.
        /// "Std". Otherwise the group number is appended, e.g. "Std1", "Std2".
        /// </summary>
        protected string GetSampleName(SampleType sampleType, int groupNumForType, int plateNum)
        {
            if (groupNumForType == 1)
            {
                if (this.LayoutListPlatePositionsForReport.GetNumReplicatesOfGroup(sampleType.Id, 2, plateNum) == 0)
                {
                    return sampleType.Name;
                }
            }
            return $"{sampleType.Name}{groupNumForType}";
        }

        /// <summary>
        /// Names follow the layout's own position order, not the row-then-column order used by the
        /// colour and id helpers.
        /// </summary>
        protected IEnumerable<string> GetSampleNamesByPosition(int plateNum)
        {
            return this.LayoutListPlatePositionsForReport.GetPositionsForPlate(plateNum)
                .Select(position => this.GetSampleName(position.Type, position.Group, plateNum));
        }

        /// <summary>
        /// A group number of -1 stands for the type's last group on the plate and is replaced by
        /// the group count before naming.
        /// </summary>
        protected string GetSampleName(int typeId, int groupNumForType, int plateNum)
        {
            groupNumForType = this.TestAndUpdateForLastGroupNum(typeId, groupNumForType, plateNum);
            return this.GetSampleName(this.GetSampleType(typeId), groupNumForType, plateNum);
        }

        private int TestAndUpdateForLastGroupNum(int typeId, int groupNumForType, int plateNum)
        {
            if (groupNumForType == -1)
            {
                groupNumForType = this.GetNumGroupsOfType(typeId, plateNum);
            }
            return groupNumForType;
        }

        /// <summary>
        /// Only types in the fixed report list can be found; any other Id throws.
        /// </summary>
        protected SampleType GetSampleType(int typeId)
        {
            return GetSampleTypes(false).First(x => x.Id == typeId);
        }

        protected string GetSampleTypeColourName(int typeId)
        {
            return ConvertHtmlColourStringToColourName(this.GetSampleType(typeId).Colour);
        }

        /// <summary>
        /// Yields (type, group number) pairs, with group numbers from 1 up to the type's group
        /// count, types in GetSampleTypes order. This sequence defines the group indices that the
        /// position, colour and name helpers rely on.
        /// </summary>
        public IEnumerable<Tuple<SampleType, int>> GetSampleGroups(int plateNum, List<int> typesToInclude = null, bool includeUnused = false)
        {
            var sampleTypes = this.GetSampleTypes(includeUnused);
            if (typesToInclude != null)
            {
                sampleTypes = sampleTypes.Where(x => typesToInclude.Contains(x.Id));
            }
            foreach (var sampleType in sampleTypes)
            {
                var cnt = this.GetNumGroupsOfType(sampleType.Id, plateNum);
                for (int ix = 0; ix < cnt; ix++)
                {
                    yield return new Tuple<SampleType, int>(sampleType, ix + 1);
                }
            }
        }

        /// <summary>
        /// Materialises GetPositionsAsCsv into a list, so its lazy sequence is evaluated once.
        /// </summary>
        protected List<string> GetPositionsAsCsvList(List<int> typesToIncludeInReport, ReportResults results, int plateNum)
        {
            return this.GetPositionsAsCsv(typesToIncludeInReport, results, plateNum).ToList();
        }
    }



}
