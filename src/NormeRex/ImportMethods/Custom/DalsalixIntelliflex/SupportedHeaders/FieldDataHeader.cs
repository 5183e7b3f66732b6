/*
 * Header definition whose matches become field data models, each tagged with a field type fixed at
 * construction.
 */
using System.Text.RegularExpressions;
using NormeRex.Data.Xml;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders
{
    public class FieldDataHeader : SupportedHeaderBase
    {
        /// <summary>
        /// FieldDataParser handles only String, Text and Numeric. Any other type set here throws
        /// when the models are parsed.
        /// </summary>
        private MatrixFieldType FieldType { get; }

        public FieldDataHeader(string recognitionPattern,
                               MatrixFieldType fieldType,
                               bool isRequiredForCompatibility = false) :
            base(recognitionPattern, isRequiredForCompatibility)
        {
            FieldType = fieldType;
        }

        protected override IDataModel CreateDataModel(string header, int zIndex, Match match)
        {
            return new FieldDataModel(header, zIndex, FieldType);
        }
    }
}
