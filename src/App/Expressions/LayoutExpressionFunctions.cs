/*
 * Exposes layout and position queries to an expression engine. Each public method takes a raw
 * argument string and returns its result as a string. Methods that take arguments pass a lambda to
 * one of the Evaluate overloads, which parse the arguments as numbers within a minimum and maximum
 * count and then run the lambda on the parsed array. Container-scoped queries use the current
 * context's container unless an explicit container argument is given. The flagged counts walk the
 * used positions of each selected container and test their values in the numeric data matrix.
 */
using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Pmc;
using NormeRex.Data.Helpers;
using NormeRex.PlugIns.Expressions;
using NormeRex.Data.Layout;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
namespace App.Expressions
{
    class LayoutExpressionFunctions : ReaderFunctionBase
    {
        public LayoutExpressionFunctions(NormeRex.PlugIns.Expressions.IFunctionContext context) : base(context) { }

        /// <summary>
        /// The argument string is not read here or in the next three getters; each value comes from
        /// the layout returned for the given expression name and goes through FormatValue.
        /// </summary>
        public string GetLayoutWidth(string arguments)
        {
            return FormatValue(LayoutReader.GetLayout("LayoutWidth").Width);
        }
        public string GetLayoutHeight(string arguments)
        {
            return FormatValue(LayoutReader.GetLayout("LayoutHeight").Height);
        }
        public string GetLayoutPositions(string arguments)
        {
            return FormatValue(LayoutReader.GetLayout("LayoutPositions").NumPositions);
        }
        public string GetLayoutNumContainers(string arguments)
        {
            return FormatValue(LayoutReader.GetLayout("LayoutNumContainers").Containers.Count);
        }
        /// <summary>
        /// Uses the explicit container argument only when the argument count equals
        /// containerArgumentPosition, so that argument must be the last one. Example with position
        /// 2: values {5, 3} gives container 3, while values {5} falls back to
        /// CurrentContext.UContainerIndex.
        /// </summary>
        private int GetContainerIndex(double[] values, int containerArgumentPosition)
        {

            int containerIndex = CurrentContext.UContainerIndex;


            if (values.Length == containerArgumentPosition)
            {
                containerIndex = (int)values[containerArgumentPosition - 1];
            }

            return containerIndex;
        }
        /// <summary>
        /// The first argument is the type id and an optional second argument picks the container.
        /// For example, arguments 2 and 3 count the groups of type 2 in container 3.
        /// </summary>
        public string GetLayoutNumGroups(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                int typeId = (int)values[0];
                int containerIndex = GetContainerIndex(values, 2);
                return LayoutReader.GetContainer(containerIndex, "LayoutNumGroups").NumGroupsOfTypeId(typeId);
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 1, maxArguments: 2, functionName: "LayoutNumGroups");

        }
        /// <summary>
        /// Arguments are type id, group number and an optional container, so the container moves to
        /// position 3.
        /// </summary>
        public string GetLayoutNumPositions(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                int typeId = (int)values[0];
                int groupNumber = (int)values[1];
                int containerIndex = GetContainerIndex(values, 3);
                return LayoutReader.GetContainer(containerIndex, "LayoutNumPositions").NumPositionsOfTypeIdGroupNum(typeId, groupNumber);
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 2, maxArguments: 3, functionName: "LayoutNumPositions");
        }
        public string GetLayoutNumUsedPositions(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                // With no arguments this counts used positions in the current context's container.
                int containerIndex = GetContainerIndex(values, 1);
                return LayoutReader.GetContainer(containerIndex, "LayoutNumUsedPositions").NumPositionsUsed();
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 0, maxArguments: 1, functionName: "LayoutNumUsedPositions");
        }
        public string GetLayoutNumGroupsAcrossContainers(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                int typeId = (int)values[0];
                // Collects each container's group count for the type and keeps only distinct
                // values. For example, counts {4, 4, 4} reduce to {4}, while {4, 3} stay as two
                // values.
                var groupCounts = LayoutReader.GetLayout("LayoutNumGroupsAcrossContainers").Containers.Select((container) => { return container.NumGroupsOfTypeId(typeId); }).Distinct().ToArray();
                // A single shared count is returned as is. Differing counts, or no containers at
                // all (zero distinct values), give -1.
                return groupCounts.Count() == 1 ? groupCounts.First() : -1;
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 1, maxArguments: 1, functionName: "LayoutNumGroupsAcrossContainers");
        }
        public string GetLayoutNumGroupsTotal(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                int typeId = (int)values[0];
                var layout = LayoutReader.GetLayout("LayoutNumGroupsTotal");
                // The container count comes from NumericData and the plex flag from Measurements;
                // both are passed with the type id so the layout can compute the total.
                int numContainers = NumericData.NumContainers;
                bool usePlexContainers = Measurements.UsePlexContainers;
                return layout.GetTotalSampleGroupCount(typeId, usePlexContainers, numContainers);
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 1, maxArguments: 1, functionName: "LayoutNumGroupsTotal");
        }
        public string GetLayoutCommonNumReplicatesType(string arguments)
        {
            string input = arguments;
            Func<double[], int> evaluate = (double[] values) =>
            {
                int typeId = (int)values[0];
                return LayoutReader.GetLayout("LayoutCommonNumReplicatesType").GetCommonReplicateCount(typeId);
            };
            return Evaluate(input, evaluate: evaluate, minArguments: 1, maxArguments: 1, functionName: "LayoutCommonNumReplicatesType");
        }
        public string GetLayoutType(string arguments)
        {
            string input = arguments;
            // Returns the first argument truncated toward zero, so 2.7 gives 2 and -2.7 gives -2.
            Func<double[], int> evaluate = (double[] values) => (int)values[0];
            return Evaluate(input, evaluate: evaluate, minArguments: 1, maxArguments: 1, functionName: "LayoutType");
        }
        /// <summary>
        /// Integer wrapper: parses and evaluates through the generic overload, then formats the
        /// integer with the context formatter.
        /// </summary>
        private string Evaluate(string arguments, Func<double[], int> evaluate, int minArguments, int maxArguments, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
        {
            int result;
            result = this.Evaluate<int>(arguments, evaluate, minArguments, maxArguments, functionName: functionName);
            return Context.Formatter.Format(result);
        }

        /// <summary>
        /// The parser receives the function name and the argument bounds, then the lambda runs on
        /// the numeric array it returns.
        /// </summary>
        private TResult Evaluate<TResult>(string arguments, Func<double[], TResult> evaluate, int minArguments, int maxArguments, [System.Runtime.CompilerServices.CallerMemberName] string functionName = "")
        {

            int min = minArguments; int? max = maxArguments;
            double[] values = Context.Parser.ParseNumeric(arguments, functionName, min, max);
            return evaluate(values);
        }
        public string GetNumFlaggedGroups(string arguments)
        {
            Func<double[], string> countFlaggedGroups = (double[] values) =>
            {
                int? sampleType = null;
                // Zero arguments count every type in every container. One argument sets the sample
                // type across all containers. Two arguments set the sample type and a single
                // container number.
                if (values.Length > 0) { sampleType = (int)values[0]; }
                IEnumerable<int> containerNumbers;
                if (values.Length == 2)
                {
                    int[] selectedContainers =
new[] { (int)values[1] };
                    IEnumerable<int> selectedContainerNumbers = selectedContainers;
                    containerNumbers = selectedContainerNumbers;
                }
                else
                {
                    // Container numbers are 1-based here and are shifted to 0-based with "- 1"
                    // when the matrix and layout are read.
                    containerNumbers = Enumerable.Range(1, NumericData.Count);
                }
                var flaggedGroupCount = 0;
                foreach (var containerNumber in containerNumbers)
                {
                    var matrix = DataAccessHelpers.GetMatrix<IMatrix<double>, double>(NumericData, containerNumber - 1, Context.ZMatrixIndex);
                    // Positions sharing both group and type id form one group. A group counts once
                    // if IsGroupFlagged reports it over the values of all its positions.
                    var positionGroups = Layout.IndexedUsedPositionsByType(containerNumber - 1, sampleType).GroupBy(position => (position.Group, position.TypeId));
                    foreach (var positionGroup in positionGroups)
                    {
                        // Position indexes are 1-based, so index 1 reads matrix element 0.
                        if (PositionHelpers.IsGroupFlagged(positionGroup.Select(position => matrix[(int)position.Index - 1])))
                        {
                            flaggedGroupCount++;
                        }
                    }
                }

                // The generic Evaluate returns this string directly, so this count is written with
                // the current culture rather than through the context formatter.
                return flaggedGroupCount.ToString(CultureInfo.CurrentCulture);
            }; return Evaluate<string>(arguments, countFlaggedGroups, 0, 2, "NumFlaggedGroups");
        }
        public string GetNumFlaggedPositions(string arguments)
        {
            var signature = new NumericalFunctionSignature("NumFlaggedPositions", 0, 2);
            // Only DoubleArgument entries are kept, so the branches below see just the numeric
            // arguments, along with their names.
            var parsedArguments = Context.Parser.Parse(arguments, signature).OfType<DoubleArgument>().ToArray();
            int? sampleType = null;
            IEnumerable<int> containerNumbers;
            if (!parsedArguments.Any())
            {
                containerNumbers = Enumerable.Range(1, NumericData.Count);
            }
            else if (parsedArguments.Length == 1)
            {
                // With one argument, its name decides its meaning: SAMPLETYPE filters by type over
                // all containers, and any other name is taken as a single container number.
                if (string.Equals("SAMPLETYPE", parsedArguments[0].Name, StringComparison.OrdinalIgnoreCase))
                {
                    sampleType = (int)parsedArguments[0].Value;
                    containerNumbers = Enumerable.Range(1, NumericData.Count);
                }
                else
                {
                    int[] selectedContainers =
new int[1];
                    selectedContainers[0] = (int)parsedArguments[0].Value;
                    containerNumbers = selectedContainers;
                }
            }
            else
            {
                // With two arguments, the first is always the sample type and the second the
                // container number, whatever their names.
                sampleType = (int)parsedArguments[0].Value;
                int[] selectedContainers =
new int[1];
                selectedContainers[0] = (int)parsedArguments[1].Value;
                containerNumbers = selectedContainers;
            }
            int flaggedPositionCount = 0;
            foreach (var containerNumber in containerNumbers)
            {
                var matrix = DataAccessHelpers.GetMatrix<IMatrix<double>, double>(NumericData, containerNumber - 1, Context.ZMatrixIndex);

                var usedPositions = LayoutReader.GetLayout("NumFlaggedPositions").IndexedUsedPositionsByType(containerNumber - 1, sampleType);
                // Counts the used positions, filtered by type when sampleType is set, whose matrix
                // value is in the Flagged state; the 1-based index is shifted as above.
                flaggedPositionCount += usedPositions.Count(indexedPosition => { var position = matrix[(int)indexedPosition.Index - 1]; return PositionHelpers.GetPositionDataState(position) == PositionDataState.Flagged; });
            }

            return flaggedPositionCount.ToString(CultureInfo.CurrentCulture);
        }

        public string GetPositionNumber(string arguments)
        {
            // The returned layout is not used; the position number comes from the current context.
            LayoutReader.GetLayout("PosNum");
            return FormatValue(CurrentContext.UPositionIndex);
        }
        public string GetPositionGroup(string arguments)
        {
            LayoutReader.RequireLayoutAndPosition("PosGroup");
            return FormatValue(CurrentSampleInfo.Group);
        }
        public string GetPositionType(string arguments)
        {
            LayoutReader.RequireLayoutAndPosition("PosType");
            return FormatValue(CurrentSampleInfo.TypeId);
        }
        public string GetPositionReplicate(string arguments)
        {
            LayoutReader.RequireLayoutAndPosition("PosReplicate");
            // Reads type and group from the current sample info, then finds where this position
            // falls among the positions that share them.
            int typeId = CurrentSampleInfo.TypeId; int group = CurrentSampleInfo.Group; int replicateNumber = GetReplicateNumber(Context.ZPositionIndex, typeId, group);
            return FormatValue(replicateNumber);
        }
        public string GetContainerNumber(string arguments)
        {
            return FormatValue(CurrentContext.UContainerIndex);
        }
        private int GetReplicateNumber(int positionIndex, int typeId, int group)
        {
            var samplePositions = Layout.Positions(Context.ZContainerIndex, new SampleInfo(typeId, group, null)).ToList();
            // Returns the 1-based rank of the position among those matching type and group. For
            // positions [3, 7, 9] and position 7, FindIndex gives 1 and the replicate is 2. A
            // position not in the list gives -1 + 1 = 0.
            return (samplePositions.FindIndex(samplePosition => { return samplePosition == positionIndex; }) + 1);
        }
        /// <summary>
        /// Looked up anew on every read from Context.ZContainerIndex and Context.ZPositionIndex, so
        /// it always reflects the context's current position.
        /// </summary>
        private NormeRex.Data.Layout.LayoutDetails.SampleInfo CurrentSampleInfo
        {
            get
            {
                return Layout.GetLayoutPosition(Context.ZContainerIndex, Context.ZPositionIndex);
            }
        }
    }
}
