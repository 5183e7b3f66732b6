/*
 * Base for header definitions, where a case-insensitive regex decides whether a column header
 * belongs to a definition and subclasses turn a matching header into a data model. IsMatch and the
 * public CreateDataModel each run the regex separately. The latter passes the successful match on
 * to the subclass overload.
 */
using System;
using System.Text.RegularExpressions;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public abstract class SupportedHeaderBase : ISupportedHeader
    {
        protected SupportedHeaderBase(string recognitionPattern, bool isRequiredForCompatibility = false)
        {
            RecognitionPattern = recognitionPattern;
            IsRequiredForCompatibility = isRequiredForCompatibility;
        }

        protected abstract IDataModel CreateDataModel(string header, int zIndex, Match match);

        public string RecognitionPattern { get; }

        public bool IsRequiredForCompatibility { get; }

        public bool IsMatch(string header)
        {
            return IsHeaderMatchPattern(header, out _);
        }

        public IDataModel CreateDataModel(string header, int zIndex)
        {
            // Callers should test IsMatch first, because a non-matching header throws
            // ArgumentException here.
            if (!IsHeaderMatchPattern(header, out var match))
            {
                throw new ArgumentException("The header does not match the recognition pattern.");
            }

            return CreateDataModel(header, zIndex, match);
        }

        private bool IsHeaderMatchPattern(string header, out Match match)
        {
            // Regex.Match finds the pattern anywhere in the header unless the pattern itself is
            // anchored with ^ and $.
            match = Regex.Match(header, RecognitionPattern, RegexOptions.IgnoreCase);

            return match.Success;
        }
    }
}
