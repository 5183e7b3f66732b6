/*
 * Reads plate-reader text exports laid out as 12-by-8 grids and turns each analyte's rows into a
 * container of single-value positions. CheckCompatibility checks that the first three lines start
 * with fixed headers and that a data marker exists, then compares any requested measurements.
 * Import reads the file once and fills containers through ImportData, which first needs
 * TryParseLayoutType to succeed. It then merges default metadata with the key:value lines above
 * the data marker.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods.Custom.Msd.txt
{
	public class MsdTxt : MarshalByRefObject, IImportMethodCustom
	{
		private const string FileExtension = ".txt";
		private const string DataHeader = "==========Data";
		private const string Splitter = "==========";
		private static readonly string[] Headers = new[] { "FileName", "Stack ID", "Plate #" };
		private static readonly string[] ExcludedMeta = new[] { "Spot", "Legend" };
		private static readonly SupportedMeasurements _actualMeasurements
			= new SupportedMeasurements(new[] { new assayMatrix { Id = "Raw1", Type = default(assayMatrixType) } }, LayoutWidth, LayoutHeight, false, false);
		private const int LayoutWidth = 12;
		private const int LayoutHeight = 8;
		public string Name { get; } = "MsdTxt";

		public bool CheckCompatibility(string path, ImportContext context)
		{
			if (string.IsNullOrEmpty(path) || !File.Exists(path)
			    || !path.EndsWith(FileExtension, StringComparison.OrdinalIgnoreCase))
				return false;

			try
			{
				var lines = File.ReadAllLines(path);
				// Lines are indexed by header position, so a file with fewer than three lines
				// throws here; the general catch below turns that into false.
				if (Headers.Where((t, index) => !lines[index].StartsWith(t)).Any()
				    || !lines.Any(line => line.StartsWith(DataHeader)))
					return false;
				if (context?.Measurements == null)
					return true;

				var compare = context.Measurements.Compare(_actualMeasurements);
				if (compare.AreEqual)
					return true;

				throw new MeasurementsIncompatibleException(compare.ErrorMessage, _actualMeasurements, Name);
			}
			catch (MeasurementsIncompatibleException)
			{
				// Incompatible measurements are rethrown so the caller gets the comparison message
				// instead of a plain false.
				throw;
			}
			catch (Exception e)
			{
				Logger.Write.Warn($"{Name} import method was unable to read file: {path}.", e);
				return false;
			}
		}

		public CustomImportResult Import(string path)
		{
			string[] lines = File.ReadAllLines(path);

			string error_message;
			var containers = ImportData(lines, out error_message);
			if (!string.IsNullOrEmpty(error_message))
				return new CustomImportResult(error_message);
			var metaData = MetaDataHelper.GetDefaultMetaData(path).Union(ImportMetadata(lines));
			var text = string.Join(Environment.NewLine, lines);
			var supportedMeasurements = new SupportedMeasurements(new[] { new assayMatrix { Type = default(assayMatrixType) } }, LayoutWidth, LayoutHeight, true, false);
			return new CustomImportResult(metaData, text, containers, (string[])null, supportedMeasurements, "Parse text file and import multiplex data.");
		}

		private Containers<double> ImportData(string[] lines, out string errorMessage)
		{
			errorMessage = null;
			int analytesCount;
			if (!TryParseLayoutType(lines, out analytesCount))
			{
				// analytesCount stays -1 only when no Type line matched, so any parsed count means
				// the well count was not 96.
				errorMessage = analytesCount > -1 ? "Not supported dimension." : "Invalid type description.";
				return null;
			}
			// Trim extra lines
			lines = lines.SkipWhile(line => !line.StartsWith(DataHeader)).Skip(2).TakeWhile(line => !line.StartsWith(Splitter)).ToArray();

			var rowName = "A";
			var rowIndex = 0;
			var result = new double[analytesCount][][];
			foreach (var line in lines)
			{
				if (!string.IsNullOrWhiteSpace(line))
				{
					var words = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).ToList();

					// A row letter resets rowIndex, so the following lines without a letter hold
					// the next analytes of that plate row. For example, with 4 analytes, "B 1 2 …"
					// goes to analyte 0, the next three lines go to analytes 1–3, and further
					// lines are skipped.
					if (Regex.IsMatch(words[0], @"^([A-H])$"))
					{
						rowName = words[0];
						rowIndex = 0;
						words.RemoveAt(0);
					}
					else if (rowIndex > analytesCount - 1)
						continue;

					if (result[rowIndex] == null)
						result[rowIndex] = new double[LayoutWidth * LayoutHeight][];

					// Only the first 12 values of a line are used, and ToPositionNum is 1-based,
					// hence the -1 below.
					for (var i = 0; i < Math.Min(words.Count, LayoutWidth); i++)
					{
						double value;
						if (double.TryParse(words[i], NumberStyles.Float, CultureInfo.InvariantCulture, out value))
						{
							// For example, row "C" with i = 4 gives "C5".
							var position = PositionHelpers.ToPositionNum($"{rowName}{i + 1}", LayoutWidth, LayoutHeight);
							result[rowIndex][position - 1] = new[] { value };
						}
						else
						{
							Logger.Write.Error($"{words[i]} is not numerical value.");
						}
					}
					rowIndex++;
				}
			}

			var containers = new List<Container<double>>();
			for (var i = 0; i < analytesCount; i++)
			{
				var container = new Container<double>(new Matrix1D<double>(result[i].Select(point => new Position1D<double>(point ?? new double[] { }))));
				containers.Add(container);
			}
			return new Containers<double>(containers, null);
		}

		private IEnumerable<MetaData> ImportMetadata(string[] lines)
		{
			var endIndex = Array.FindIndex(lines, line => line.StartsWith(DataHeader));
			// When no data marker exists, endIndex is -1 and Take yields nothing, so no metadata
			// is read.
			lines = lines.Take(endIndex).Where(line => !ExcludedMeta.Any(line.StartsWith)).ToArray();

			// Group 1 takes everything before the first colon as the name, and its space-free form
			// becomes the id; group 2 is the value.
			return lines.Select(line => Regex.Match(line, @"([^:]+)\s*:\s*(.*)\s*")).Where(match => match.Success)
				.Select(m => new MetaData(m.Groups[1].Value, m.Groups[1].Value.Replace(" ", ""), m.Groups[2].Value)).ToList();
		}

		// Return true only if correct layout was entered.
		private bool TryParseLayoutType(string[] lines, out int analytesCount)
		{
			analytesCount = -1;
			// For example, "Type: 96 Multi-Spot 4" gives 96 wells and 4 analytes. Only the first
			// matching line counts.
			var type = lines.Select(li => Regex.Match(li, @"Type\s*:\s*([1-9]\d*) Multi\-Spot ([1-9]\d*)"))
				.FirstOrDefault(m => m.Success);
			if (type == null)
				return false;
			analytesCount = int.Parse(type.Groups[2].Value);
			if (int.Parse(type.Groups[1].Value) != LayoutWidth * LayoutHeight)
				return false;
			return true;
		}
	}
}
