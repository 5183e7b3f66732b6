/*
 * Keeps per-specimen table values, colors and names, keyed by specimen id, and assembles them into
 * records on lookup. The first data stored for an id fixes its row count. Later SetData calls
 * resize new values to that count, while SetUnescapedData replaces the array as it is. Lookups
 * copy the stored values, so editing a returned record does not change the store.
 */
namespace ImportWizard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using NormeRex.Desktop.Analysis.Models;
    using NormeRex.Data;
    using NormeRex.Data.Helpers;

    internal class SampleTableStore
    {
        readonly Dictionary<string, string[]> dataBySpecimen = new();

        readonly Dictionary<string, string> colorsBySpecimen = new();
        readonly Dictionary<string, string> namesBySpecimen = new();

        public string DefaultSampleColor { get; set; } = "White";

        public TableDataRecord this[string specimenId] => GetRecord(specimenId);

        /// <summary>
        /// Only stored data counts, so an id that has just a color or a name gives false.
        /// </summary>
        public bool HasSample(string specimenId) => dataBySpecimen.ContainsKey(specimenId);

        TableDataRecord GetRecord(string specimenId)
        {
            string[] values;
            // If data exists for this specimen id, copy it
            if (dataBySpecimen.ContainsKey(specimenId))
            {
                string[] existing = dataBySpecimen[specimenId];
                values = new string[existing.Length];
                Array.Copy(existing, values, existing.Length);
            }
            else // There's no existing data for this specimen id, so create a blank data entry
            {
                // An unknown id gives a record with zero rows, the default color and an empty name
                // rather than failing.
                values = new string[0];
            }

            return new TableDataRecord(values.Length, values, GetColor(specimenId), GetName(specimenId));
        }

        public void SetData(ParamTableDetails tableDetails, string[] values)
        {
            string specimenId = tableDetails.Id;
            // For example, a stored length of 4 with five new values keeps length 4; with nothing
            // stored, the new array's own length is used.
            int length = dataBySpecimen.ContainsKey(specimenId) ? dataBySpecimen[specimenId].Length : values.Length;

            // we need to resize the data to length, but also do extra parsing to check if
            // it needs changes due to holding originally unparsable data and now errors have been clarified
            string[] resized = tableDetails.ExecuteSmartDataResize(values, length);
            dataBySpecimen[specimenId] = resized;
        }

        public void SetData(string specimenId, string[] values)
        {
            int length = dataBySpecimen.ContainsKey(specimenId) ? dataBySpecimen[specimenId].Length : values.Length;
            // Longer input is truncated and shorter input is padded: with a stored length of 2,
            // values {a,b,c} keep {a,b}, and values {a} become {a,""}.
            string[] resized = new string[length];
            if (length <= values.Length)
            {
                Array.Copy(values, 0, resized, 0, length);
            }
            else
            {
                Array.Copy(values, 0, resized, 0, values.Length);
                for (int i = values.Length; i < length; i++)
                {
                    resized[i] = "";
                }
            }

            dataBySpecimen[specimenId] = resized;
        }

        public void SetUnescapedData(string specimenId, string[] values)
        {
            // Skips the length check, so this can set a new row count that later SetData calls
            // then follow.
            dataBySpecimen[specimenId] = values.Select(StringHelpers.UnescapeDataString).ToArray();
        }

        public void SetColor(string specimenId, string color)
        {
            colorsBySpecimen[specimenId] = color;
        }

        public void SetName(string specimenId, string name)
        {
            namesBySpecimen[specimenId] = name;
        }

        string GetColor(string specimenId)
        {
            if (colorsBySpecimen.ContainsKey(specimenId))
            {
                return colorsBySpecimen[specimenId];
            }

            // A missing color falls back to DefaultSampleColor as it reads at lookup time, so
            // changing it affects every specimen without its own color.
            return DefaultSampleColor;
        }

        string GetName(string specimenId)
        {
            if (namesBySpecimen.ContainsKey(specimenId))
            {
                return namesBySpecimen[specimenId];
            }

            return "";
        }

    }
}
