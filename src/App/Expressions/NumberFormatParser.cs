/*
 * Splits an optional trailing format suffix such as ":dp2" off a string and returns it as a
 * NumericalFormatting. The regex accepts any dictionary alias, in any case, followed by optional
 * precision digits. When nothing matches, the string comes back unchanged with the "all" format.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Data;
using NormeRex.Data.Xml;
using NumericalFormatting = NormeRex.Data.Xml.NumericalFormatting;

namespace App.Expressions
{
    internal class NumberFormatParser
    {
        const string TypeGroupName = nameof(NumericalFormatting.Type);
        const string PrecisionGroupName = nameof(NumericalFormatting.Precision);

        const string DoublePrecAlias = "dp";
        const string SignificantFiguresAlias = "sf";
        const string AllDigitsAlias = "all";

        readonly string _numericalFormattingRegex;

        public NumberFormatParser()
        {
            _numericalFormattingRegex = CreateNumericalFormattingRegex();
        }

        /// <summary>
        /// These are templates for each alias. A suffix without digits keeps the template
        /// precision, so ":dp" means 3 decimal places and ":sf" means 6 significant figures.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<string, NumericalFormatting> NumericalFormattingTypes =
            new System.Collections.Generic.Dictionary<string, NumericalFormatting>
            {
                [DoublePrecAlias] = new NumericalFormatting { Type = NumericalFormattingType.DecimalPlaces, Precision = 3 }, 
                [SignificantFiguresAlias] = new NumericalFormatting { Type = NumericalFormattingType.SignificantFigures, Precision = 6 },
                [AllDigitsAlias] = new NumericalFormatting { Type = NumericalFormattingType.All }
            };

        string NumericalFormattingRegex => _numericalFormattingRegex;
        
        public string ExtractFormat(
            string str,
            out NumericalFormatting foundNumericalFormatting)
        {
            // This is assigned before matching, so the out value is set even when there is no
            // suffix.
            foundNumericalFormatting = ParseNumericalFormattingString(AllDigitsAlias);

            var match = System.Text.RegularExpressions.Regex.Match(str, NumericalFormattingRegex);
            if (!match.Success)
                return str;

            foundNumericalFormatting = ModelNumericalFormatting(match);
            // The $ anchor confines removal to the trailing suffix, so "total:SF4" returns
            // "total".
            return System.Text.RegularExpressions.Regex.Replace(str, NumericalFormattingRegex, string.Empty);
        }        

        NumericalFormatting ModelNumericalFormatting(Match match)
        {
            // The matched alias may be upper case. Lower-casing maps it back to a key, so "SF"
            // finds "sf".
            var modelNumericalFormatting = ParseNumericalFormattingString(match.Groups[TypeGroupName].Value);

            var precisionGroup = match.Groups[PrecisionGroupName];
            // Precision is written onto the object returned by Clone, not onto the dictionary
            // entry.
            if (precisionGroup.Success && int.TryParse(precisionGroup.Value, out var modelPrecisionValue))
                modelNumericalFormatting.Precision = (byte)modelPrecisionValue;

            return modelNumericalFormatting;
        }

        NumericalFormatting ParseNumericalFormattingString(string str) 
            => ModelSerializer.Clone(NumericalFormattingTypes[str.ToLower()], false);

        string CreateNumericalFormattingRegex()
        {
            var formatNames = string.Join("|", NumericalFormattingTypes.Select(x => $"({x.Key})"));
            // The group names come from the NumericalFormatting property names that
            // ModelNumericalFormatting reads back.
            return $":(?<{TypeGroupName}>(?i:{formatNames}))(?<{PrecisionGroupName}>[0-9]+){{0,}}$";
        }
    }
}
