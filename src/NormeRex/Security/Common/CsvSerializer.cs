using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;

namespace NormeRex.Security.Common
{
    /// <summary>
    /// Writes records as CSV, one line a record and one column a public readable property (base class properties
    /// first); a header row, when asked for, names each column by its Description attribute, else by the property.
    /// </summary>
    public class CsvSerializer<T> where T : class, new()
    {
        private const string Separator = ",";

        private readonly bool isFirstRowHeader;

        public CsvSerializer(bool isFirstRowHeader)
        {
            this.isFirstRowHeader = isFirstRowHeader;
        }

        /// <summary>
        /// Text written in place of a separator inside a value; when null, such a value is quoted instead.
        /// </summary>
        public string Replacement { get; set; }

        /// <summary>
        /// Text written in place of a line break inside a value; when null, such a value is quoted instead.
        /// </summary>
        public string NewlineReplacement { get; set; }

        /// <summary>
        /// When true, each record line begins with its number (from 1).
        /// </summary>
        public bool UseLineNumbers { get; set; }

        public static string SerializeAsCsv(T[] records)
        {
            using (var stream = new MemoryStream())
            {
                new CsvSerializer<T>(isFirstRowHeader: true).Serialize(stream, records);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public void Serialize(Stream stream, ICollection<T> records)
        {
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .OrderBy(p => Depth(p.DeclaringType))
                .ToList();
            var writer = new StreamWriter(stream, new UTF8Encoding(false));
            if (isFirstRowHeader)
            {
                var names = properties.Select(p => p.GetCustomAttribute<DescriptionAttribute>()?.Description ?? p.Name);
                writer.WriteLine(Line(UseLineNumbers ? new[] { "#" }.Concat(names) : names));
            }
            int number = 0;
            foreach (T record in records)
            {
                number++;
                var values = properties.Select(p => Convert.ToString(p.GetValue(record, null)) ?? "");
                writer.WriteLine(Line(UseLineNumbers ? new[] { number.ToString() }.Concat(values) : values));
            }
            writer.Flush();
        }

        private string Line(IEnumerable<string> values)
        {
            return string.Join(Separator, values.Select(Escape));
        }

        private string Escape(string value)
        {
            if (Replacement != null)
                value = value.Replace(Separator, Replacement);
            if (NewlineReplacement != null)
                value = value.Replace("\r\n", NewlineReplacement).Replace("\n", NewlineReplacement).Replace("\r", NewlineReplacement);
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private static int Depth(Type type)
        {
            int depth = 0;
            for (var t = type.BaseType; t != null; t = t.BaseType)
                depth++;
            return depth;
        }
    }
}
