namespace NormeRex.Data
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;

    /// <summary>
    /// Names of the built-in formula functions. Case is mixed, so lookups that compare them must
    /// decide how case is handled.
    /// </summary>
    public static class FunctionNames
    {
        /// <summary>
        /// Returns values associated with sample Ids
        /// </summary>
        public const string EvalPosId = "evalposid";

        /// <summary>
        /// Returns value associated with sample sample group
        /// </summary>
        public const string EvalSampleGroup = "evalsamplegroup";

        /// <summary>
        /// Returns value associated with position
        /// </summary>
        public const string EvalPosValue = "evalposvalue";

        /// <summary>
        /// Returns value representing the flag state on a particular position
        /// </summary>
        public const string IsPositionFlagged = "IsPositionFlagged";

        /// <summary>
        /// Returns the value of first param if its corresponding position is flagged. Otherwise it returns the value of the second param.
        /// </summary>
        public const string IfPositionFlagged = "IfPositionFlagged";

        /// <summary>
        /// Returns value associated with variable
        /// </summary>
        public const string EvalVariable = "evalvariable";

        /// <summary>
        /// Returns value representing the flag state of a measurement
        /// </summary>
        public const string EvalIsFlagged = "IsFlagged";

        /// <summary>
        /// Returns the value of first param if its corresponding measurement is flagged. Otherwise it returns the value of the second param.
        /// </summary>
        public const string EvalIfFlagged = "IfFlagged";

        /// <summary>
        /// Every public string constant in this class is also returned by GetNames, so adding one
        /// here exposes it as a function name.
        /// </summary>
        public const string EvalProperty = "evalproperty";
        

        // Groups 
        
        public const string GroupValue = "groupvalue";

        /// <summary>
        /// Returns value representing the flag state on a particular group. A group is considered flagged if at least one position is flagged.
        /// </summary>
        public const string IsGroupFlagged = "IsGroupFlagged";

        /// <summary>
        /// Returns the value of first param if its corresponding group is flagged. Otherwise it returns the value of the second param.
        /// </summary>
        public const string IfGroupFlagged = "IfGroupFlagged";
        
        // Statistic Functions

        public const string Mean = "mean";

        /// <summary>
        /// Kept as a separate entry from Mean, so both names are listed.
        /// </summary>
        public const string Average = "average";

        public const string Median = "median";

        public const string Sd = "sd";

        public const string Se = "se";

        public const string Var = "var";

        public const string Pcv = "pcv";

        public const string Sum = "sum";

        public const string Count = "count";

        public const string Min = "min";

        public const string Max = "max";

        public const string Join = "join";

        public const string Item = "item";

        public const string Head = "head";

        public const string Tail = "tail";

        public const string Mad = "mad";

        public const string Rsd = "rsd";

        // Miscellaneous Functions

        public const string Ifthenelse = "ifthenelse";

        // Statistical Distribution Functions

        public const string Fdotinv = "fdotinv";

        public const string Fdotdist = "fdotdist";

        public const string Auc = "auc";

        // Poseval functions

        public const string PosNum = "posnum";

        public const string PosGroup = "posgroup";

        public const string PosType = "postype";

        public const string PosReplicate = "posreplicate";

        public const string PosContainerNum = "poscontainernum";

        public const string PosValueByIndex = "PosValueByIndex";

        public const string PosValueByIndexOrDefault = "PosValueByIndexOrDefault";

        public const string PosValueBySampleReplicate = "PosValueBySampleReplicate";

        public const string PosXValuesByIndex = "PosXValuesByIndex";

        public const string PosYValuesByIndex = "PosYValuesByIndex";

        public const string PosZValuesByIndex = "PosZValuesByIndex";

        public const string PosYValuesByGroup = "PosYValuesByGroup";

        public const string PosYValuesByType = "PosYValuesByType";

        public const string PosYValuesAll = "PosYValuesAll";

        // Layout functions

        public const string LayoutWidth = "layoutwidth";

        public const string LayoutHeight = "layoutheight";

        public const string LayoutPositions = "layoutpositions";

        public const string LayoutNumContainers = "layoutnumcontainers";

        public const string LayoutNumGroups = "layoutnumgroups";

        public const string LayoutNumPositions = "layoutnumpositions";

        public const string LayoutNumUsedPositions = "layoutnumusedpositions";

        public const string LayoutNumGroupsAcrossContainers = "layoutnumgroupsacrosscontainers";

        public const string LayoutNumGroupsTotal = "layoutnumgroupstotal";

        public const string LayoutCommonNumReplicatesType = "layoutcommonnumreplicatestype";

        public const string LayoutType = "layouttype";

        // Flagging functions
        public const string NumFlaggedGroups = "numflaggedgroups";

        public const string NumFlaggedPositions = "numflaggedpositions";

        // Data evaluation functions
        
        public const string Xpath = "xpath";

        // PMR evaluation functions
        public const string IsInPMRange = "isinpmrange";
        /// <summary>
        /// These range checks have no group comment of their own but are listed by GetNames like
        /// the rest.
        /// </summary>
        public const string NumConsecutiveAbove = "numconsecutiveabove";
        public const string NumConsecutiveBelow = "numconsecutivebelow";
        public const string NumAbove = "numabove";
        public const string NumBelow = "numbelow";
        public const string NumConsecutiveAboveOrBelow = "numconsecutiveaboveorbelow";
        public const string NumConsecutiveAboveOrBelowRange = "numconsecutiveaboveorbelowrange";
        public const string HasAboveAndBelowRange = "hasaboveandbelowrange";

        /// <summary>
        /// Reads all public static string fields by reflection, in declaration order. Only
        /// constants qualify, so any non-string field is skipped.
        /// </summary>
        public static IEnumerable<string> GetNames()
        {
            // GetValue(null) works because the fields are static.
            return 
                typeof(FunctionNames).GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => f.FieldType == typeof(string))
                .Select(f => f.GetValue(null).ToString());
        }
    }
}
