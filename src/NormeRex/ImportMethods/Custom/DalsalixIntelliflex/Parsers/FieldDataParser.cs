/*
 * Converts field data models into a single FieldDataContainer that holds one matrix per model,
 * choosing how to handle each model by its field type. String and Text fields are copied as
 * strings. Numeric fields are checked to parse as doubles but are still stored as their original
 * strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Import;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Parsers
{
    internal class FieldDataParser
    {
        public IEnumerable<FieldDataContainer> Parse(IEnumerable<FieldDataModel> fieldDataModels)
        {
            // A null or empty input yields no container at all, rather than one empty container.
            if (fieldDataModels is null || !fieldDataModels.Any())
            {
                return Enumerable.Empty<FieldDataContainer>();
            }

            // Select is deferred, so per-model parsing, and any exception it throws, happens when
            // the container's sequence is enumerated.
            IEnumerable<FieldDataContainer> fieldDataContainers = new[]
            {
                new FieldDataContainer(fieldDataModels.Select(ParseFieldDataModel))
            };

            return fieldDataContainers;
        }

        private FieldDataMatrix ParseFieldDataModel(FieldDataModel fieldDataModel)
        {
            return fieldDataModel.MatrixFieldType switch
            {
                NormeRex.Data.Xml.MatrixFieldType.String => ParseStringFieldDataModel(fieldDataModel),
                NormeRex.Data.Xml.MatrixFieldType.Text => ParseStringFieldDataModel(fieldDataModel),
                NormeRex.Data.Xml.MatrixFieldType.Numeric => ParseNumericFieldDataModel(fieldDataModel),
                _ => throw new ArgumentOutOfRangeException(nameof(fieldDataModel)),
            };
        }

        private FieldDataMatrix ParseStringFieldDataModel(FieldDataModel fieldDataModel)
        {
            return new FieldDataMatrix(fieldDataModel.Name, fieldDataModel.Values.ToArray());
        }

        private FieldDataMatrix ParseNumericFieldDataModel(FieldDataModel fieldDataModel)
        {
            foreach (string value in fieldDataModel.Values)
            {
                // This TryParse uses the current culture and default number styles, unlike
                // MeasurementsParser. The first value that fails to parse throws, naming the field
                // and the value.
                if (!double.TryParse(value, out _))
                {
                    throw new CustomImportMessageException(fieldDataModel.Name + " contains invalid data \"" + value + "\".");
                }
            }

            return new FieldDataMatrix(fieldDataModel.Name, fieldDataModel.Values.ToArray());
        }
    }
}
