using System;
using System.Linq;

using NormeRex.Data;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.Persistence;
using NormeRex.Data.Pmc;
using NormeRex.PlugIns.ImportMethod;
using NormeRex.PlugIns.Scripts;

namespace NormeRex.Scripting.Events.EventModels
{
	/// <summary>
	/// Marshalled by reference so scripts running in another domain see the same instance,
	/// including changes to ImportResult.
	/// </summary>
	public class EventImport : MarshalByRefObject, IEventImport
	{
		private readonly IImportFile _file;

		private readonly IImportFile[] _files;

		private EventImportResult _importResult;

		private readonly NormeRex.Data.Layout.LayoutDetails.Layout _layoutDetails;

		private readonly SupportedMeasurements _measurements;

		public EventImport(IImportFile file, IImportFile[] files, NormeRex.Data.Layout.LayoutDetails.Layout layoutDetails, SupportedMeasurements measurements)
		{
			// Constructor arguments are not checked. FilePath throws if the file is null, and
			// FilePaths throws if the file array is null.
			_file = file;
			_files = files;
			_layoutDetails = layoutDetails;
			_measurements = measurements;
		}

		/// <summary>
		/// Provides path to the file data from <see cref="File" /> property.
		/// </summary>
		public string FilePath => File.Path;

		/// <summary>
		/// Provides assay import file.
		/// </summary>
		public IImportFile File => _file;

		/// <summary>
		/// Provides paths to the files used to import in data in the assay.
		/// </summary>
		public string[] FilePaths => Files.Select(file => file.Path).ToArray();

		/// <summary>
		/// Provides assay import files.
		/// </summary>
		public IImportFile[] Files => _files;

		/// <summary>
		/// Provides result of import.
		/// </summary>
		public EventImportResult ImportResult { get => _importResult; set => _importResult = value; }

		/// <summary>
		/// Provides details of the layout to import data in.
		/// </summary>
		public NormeRex.Data.Layout.LayoutDetails.Layout LayoutDetails => _layoutDetails;

		public SupportedMeasurements Measurements => _measurements;

		/// <summary>
		/// Parses measurements from input data into values.
		/// </summary>
		/// <param name="data">Imported data to parse.</param>
		/// <returns>Containers with parsed measurements.</returns>
		public Containers<double> ParsePadData(string data)
		{
			// Parsing uses the supported measurements and layout given at construction. The three
			// trailing arguments are always null, false and false here.
			return data.Parse(Measurements, LayoutDetails, null, false, false);
		}
	}
}
