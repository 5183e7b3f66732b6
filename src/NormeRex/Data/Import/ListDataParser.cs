/*
 * Public entry point that picks a value parser by DataType and returns its normalized, validated
 * values.
 */
using System;
using System.Collections.Generic;
using App.Runtime.Helpers;

namespace NormeRex.Data.Import
{
    public class ListDataParser
    {
        public ListDataParser()
        { }

        public string[] Parse(IEnumerable<string> values, DataType type)
        {
            return GetParser(type).ParseValues(values);
        }

        /// <summary>
        /// A new parser is built on every call. Any DataType other than the three listed throws
        /// NotSupportedException.
        /// </summary>
        private ValueParserBase GetParser(DataType type) =>
            type switch
            {
                DataType.ListNumeric => new ListNumericParser(),
                DataType.SingleNumeric => new SingleNumericParser(),
                DataType.ListText => new ListTextParser(),
                _ => throw new NotSupportedException($"The {type} data is not supported.")
            };
    }
}
