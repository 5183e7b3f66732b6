/*
 * Stores named numeric variables with a flag for each one, and rewrites formula text so that
 * variable names become evalvariable calls. Keys are upper-cased with ToUpperInvariant, so lookups
 * ignore case. The first spelling of each name is kept for building the rewrite pattern. Reading a
 * flagged variable throws FlaggedVariableException, and using an unknown name throws
 * ArgumentException.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Analysis.Expressions;
using NormeRex.Data;

namespace App.Expressions
{
    internal class VariableContext : IVariableContext
    {
        readonly Dictionary<string, double> _variables = new Dictionary<string, double>();
        readonly Dictionary<string, bool> _flaggedVariables = new Dictionary<string, bool>();
        /// <summary>
        /// Holds the first-seen spellings in insertion order. They are sorted by length only when
        /// the pattern is built.
        /// </summary>
        readonly List<string> _variableNamesByLength = new List<string>();

        public void ClearVariables()
        {
            _variables.Clear();
            _flaggedVariables.Clear();
            _variableNamesByLength.Clear();
        }

        bool HasVariable(string variableName) => _variables.ContainsKey(Normalize(variableName));

        /// <summary>
        /// Each call resets the flag, so updating a flagged variable without passing true clears
        /// the flag.
        /// </summary>
        public void AddOrUpdateVariable(string variableName, double value, bool isFlagged = false)
        {
            if (!HasVariable(variableName))
                AddVariable(variableName);
            UpdateVariableValueImpl(variableName, value);
            SetVariableIsFlagged(variableName, isFlagged);
        }

        bool AddVariable(string variableName)
        {
            // This check keeps case variants out of the name list: after "x" exists, adding "X"
            // only updates the value of "x".
            if (HasVariable(variableName))
                return false;

            _variableNamesByLength.Add(variableName);
            _variables.Add(Normalize(variableName), 0);
            return true;
        }

        void UpdateVariableValueImpl(string variableName, double value)
        {
            ValidateVariableExists(variableName);
            _variables[Normalize(variableName)] = value;
        }

        public void SetVariableIsFlagged(string variableName, bool isFlagged)
        {
            ValidateVariableExists(variableName);
            _flaggedVariables[Normalize(variableName)] = isFlagged;
        }

        public double GetVariableValue(string variableName)
        {
            if (GetVariableIsFlagged(variableName))
                throw new FlaggedVariableException(variableName);

            return _variables[Normalize(variableName)];
        }

        public bool GetVariableIsFlagged(string variableName)
        {
            ValidateVariableExists(variableName);
            var normalizedVariableName = Normalize(variableName);
            // The result is false when the name has no flag entry.
            return _flaggedVariables.ContainsKey(normalizedVariableName) && _flaggedVariables[normalizedVariableName];
        }

        void ValidateVariableExists(string variableName)
        {
            if (!HasVariable(variableName))
                throw new System.ArgumentException("There is no variable named \"" + variableName + "\".");
        }

        public string ReplaceVariableReferences(string formula)
        {
            if (!_variables.Any())
                return formula;

            var regexPrefix = GetNameBoundaryRegexSnippet();
            var variableNameList = GetVariableNamesDescendingOrderOfLengthList();
            // Both quoted and bare names match. The lookbehind skips names already inside
            // evalvariable, IsFlagged or IfFlagged calls, and names that continue an identifier.
            // The lookahead stops a match on the start of a longer identifier. With Width defined,
            // "Width*2" becomes evalvariable("Width")*2.
            var variableNameRegex = $"{regexPrefix}({variableNameList}){GetNameTerminatingCharactersRegexSnippet()}";
            return KnownRegEx.CreateRegExIgnoreCase(variableNameRegex)
                .Replace(formula, x => $"evalvariable(\"{x.Value.Trim('"')}\")");
        }

        string GetNameBoundaryRegexSnippet() => $@"(?<![\p{{L}}\d_\.]|{GetVariableFlaggingNames()})";

        string GetNameTerminatingCharactersRegexSnippet() => $@"(?![\p{{L}}\d_\.])";

        string GetVariableNamesDescendingOrderOfLengthList()
        {
            // Longest names go first because a space is allowed after a name. If "Total" were
            // tried first, it would match inside "Total Sum".
            var sortedList = _variableNamesByLength.OrderByDescending(x => x.Length).Select(x => Regex.Escape(x)).ToArray();
            // Quoted alternatives come before bare ones, so a quoted name is consumed together
            // with its quotes.
            return string.Join("|", sortedList.Select(x => $"\\\"{x}\\\"").Concat(sortedList));
        }

        static string GetVariableFlaggingNames() => 
            string.Join("|", new[] { "evalvariable", "IsFlagged", "IfFlagged" }.Select(x => $@"{x}\s*\([\s\""]*"));

        static string Normalize(string variableName) => variableName.ToUpperInvariant();
    }
}
