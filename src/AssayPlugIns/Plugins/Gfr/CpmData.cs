/*
 * Parses raw counter text into a background count, a standard count and timed blood-sample counts.
 * CreateFromText splits the text into non-empty lines and uses the third line to choose between
 * two layouts. In one, sample rows from index 3 give a clock time that is converted to time since
 * injection. In the other, rows from index 2 give minutes after injection directly. Rows that do
 * not split into the expected number of tokens are skipped, and the samples are materialized with
 * ToList so the lazy extractors run once, inside CreateFromText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssayPlugIns.Utility;

namespace AssayPlugIns.Plugins.Gfr
{        
    internal class CpmData
    {
        public class BloodSampleData
        {
            public BloodSampleData (TimeSpan timeSinceInjection, double cpm)
            {
                TimeSinceInjection = timeSinceInjection;
                Cpm = cpm;
            }
            public TimeSpan TimeSinceInjection { get ; private set; }
            public double Cpm { get; private set; }

 
        }
        public double BackgroundCpm { get; private set; }
        public double StandardCpm { get; private set; }
        public IEnumerable<BloodSampleData> BloodSamples { get; private set; }

        /// <summary>
        /// Rescales a count over countingTimeSecs seconds to a per-minute rate; 500 counts over 30
        /// s gives 1000.
        /// </summary>
        private static double ConvertPlasmaToCpm(double plasma, double countingTimeSecs)
        {
            return 60 * plasma / countingTimeSecs;
        }


        public static CpmData CreateFromText(TimeSpan timeInjection, String s)
        {
            const string TIME_COUNT = "Time,CPM:";
            const string PATIENT_SAMPLE = "PatientSample1:";
            // Only '\n' splits lines, so a trailing '\r' stays on each line; Double.Parse and
            // int.Parse accept it as trailing whitespace. Fewer than three non-empty lines makes
            // split[2] throw IndexOutOfRangeException.
            string[] split = s.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

            //
            // Look forward two rows for header information to work out what type of data things are,
            //
            double background;
            double standard;
            IEnumerable<BloodSampleData> bloodSamples;

            if (split[2].Contains(TIME_COUNT))
            {
                background = ExtractDataFromEndOfRow(split[0], "Background:");
                standard = ExtractDataFromEndOfRow(split[1], "Standard:");
                bloodSamples = ExtractMeasurementsFromCsv(timeInjection, split, 3);
            }
            else if (split[2].Contains(PATIENT_SAMPLE))
            {
                background = ExtractDataFromEndOfRow(split[0], "Background CPM:");
                standard = ExtractDataFromEndOfRow(split[1], "Standard CPM:");
                bloodSamples = ExtractMeasurementsFromColonSeparatedWithRelativeTime(split, 2);
            }
            else
            {
                throw new ArgumentException("Text format not recognised.");
            }

            return new CpmData
            {
                BackgroundCpm = background,
                StandardCpm = standard,
                BloodSamples = bloodSamples.ToList()
            };
        }

        private static IEnumerable<BloodSampleData> ExtractMeasurementsFromColonSeparatedWithRelativeTime(string[] split, int startIndex)
        {
            for (int i = startIndex; i < split.Length; i++)
            {
                var count = ExtractBloodSampleDataAsColonSeparated(split[i]);
                if (count != null)
                    yield return count;
            }
        }

        private static IEnumerable<BloodSampleData> ExtractMeasurementsFromCsv(TimeSpan timeInjection, string[] split, int startIndex)
        {
            for (int i = startIndex; i < split.Length; i++)
            {
                var count = ExtractBloodSampleData(timeInjection, split[i]);
                if (count != null)
                    yield return count;
            }
        }

        /// <summary>
        /// A row must give exactly two tokens after splitting on spaces and commas, or it is
        /// skipped. The result is sample time minus injection time, which is negative when the
        /// sample time is earlier than the injection time.
        /// </summary>
        private static BloodSampleData ExtractBloodSampleData(TimeSpan timeInjection, String s)
        {
            // format "01:15 , 100004"
            string[] split = s.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length == 2)
            {
                TimeSpan time = TimeHelpers.String24HourTimeToTimeSpan(split[0]);
                var timeSinceInjection = time - timeInjection;
                return new BloodSampleData(timeSinceInjection, Double.Parse(split[1]));
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Splitting on spaces, commas and colons turns "PatientSample3: a 1500 b 120" into five
        /// tokens, giving 1500 CPM at 120 minutes. Rows with any other token count are skipped; a
        /// five-token row without the prefix throws. The minutes must be an integer, or int.Parse
        /// throws.
        /// </summary>
        private static BloodSampleData ExtractBloodSampleDataAsColonSeparated(String s)
        {
            // format "PatientSample1: <label> <cpm> <label> <minutes>", time relative to injection
            string[] split = s.Split(new[] { ' ', ',', ':' }, StringSplitOptions.RemoveEmptyEntries);

            if (split.Length == 5)
            {
                if (!split[0].StartsWith("PatientSample"))
                {
                    throw new ArgumentException("CPM/Time data row does not start with the expected PatientSample prefix.");
                }
                double cpm = Double.Parse(split[2]);
                int minutes = int.Parse(split[4]);
                var timeSinceInjection = new TimeSpan(0, minutes, 0);
                return new BloodSampleData(timeSinceInjection, cpm);
            }
            else
            {
                return null;
            }
        }


        private static double ExtractBackground(String s)
        {            
            return ExtractDataFromEndOfRow(s, "Background:");
        }

        private static double ExtractStandard(String s)
        {
            return ExtractDataFromEndOfRow(s, "Standard:");
        }

        /// <summary>
        /// Removes the label and every space, then parses what is left, so "Background: 123" gives
        /// 123. Any other leftover text makes Double.Parse throw FormatException.
        /// </summary>
        private static double ExtractDataFromEndOfRow(String s, string id)
        {
            if (!s.Contains(id))
            {
                throw new ArgumentException("Data is not in expected format, expecting row data to start with: " + id);
            }
            string spaceRemoved = s.Replace(id, "").Replace(" ", "");
            return Double.Parse(spaceRemoved);
        }

    }
}
