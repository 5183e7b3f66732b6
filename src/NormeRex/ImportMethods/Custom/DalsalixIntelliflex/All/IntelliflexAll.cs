/*
 * Provides a custom import method named "DalsalixIntelliflex.All". It builds a fixed list of extra
 * field and measurement headers and hands every call to a single IntelliflexImportMethod. The
 * constructor builds the header list before creating that delegate. CheckCompatibility and Import
 * pass the file and context through unchanged and return the delegate's results. Deriving from
 * MarshalByRefObject lets instances be used by reference across application domain boundaries.
 */
using System;
using System.Collections.Generic;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.SupportedHeaders;
using NormeRex.ImportMethods.Custom.DalsalixIntelliflex.Utility;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;

namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.All
{
	// the class, not the namespace NormeRex.Constants
	using Constants = Utility.Constants;

	public class IntelliflexAll : MarshalByRefObject, IImportMethodCustom
	{
		/// <summary>
		/// The one source of the identifier: Name exposes it and the constructor passes it to the
		/// delegate, so both report the same value.
		/// </summary>
		private const string ImportMethodName = "DalsalixIntelliflex.All";
		private readonly IntelliflexImportMethod _intelliflexImportMethod;
		public string Name => ImportMethodName;
		/// <summary>
		/// Set only in the constructor, where it is also handed to the delegate.
		/// </summary>
		private IEnumerable<ISupportedHeader> AdditionalHeaders { get; }

		public IntelliflexAll()
		{
			// Ten plain field headers typed as numeric or text, then thirteen measurement headers.
			// Each measurement header joins the region pattern, a space, the reporter pattern,
			// another space and a statistic name.
			AdditionalHeaders = new ISupportedHeader[]
			{
				new FieldDataHeader("ACQUISITION DURATION", MatrixFieldType.Numeric, false),
				new FieldDataHeader("SAMPLE ID", MatrixFieldType.Text, false),
				new FieldDataHeader("WELL TYPE", MatrixFieldType.Text, false),
				new FieldDataHeader("WELL STATUS", MatrixFieldType.Text, false),
				new FieldDataHeader("DILUTION", MatrixFieldType.Numeric, false),
				new FieldDataHeader("TOTAL EVENTS", MatrixFieldType.Numeric, false),
				new FieldDataHeader("TOTAL GATED EVENTS", MatrixFieldType.Numeric, false),
				new FieldDataHeader("TOTAL CLASSIFIED EVENTS", MatrixFieldType.Numeric, false),
				new FieldDataHeader("TOTAL ACTIVE EVENTS", MatrixFieldType.Numeric, false),
				new FieldDataHeader("%CV OF COUNT PER REGION", MatrixFieldType.Numeric, false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} Mean", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} MEDIAN", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} COUNT", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} % CV", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} STANDARD DEVIATION", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} PEAK", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} RATIO \\(RP1\\/RP2\\)", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} TRIMMED PEAK", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} TRIMMED MEAN", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} TRIMMED %CV", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} TRIMMED STANDARD DEVIATION", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} AVERAGE MFI", false),
				new MeasurementHeaderBase($"{Constants.RegionRegExPattern} {Constants.ReporterRegExPattern} REPLICATE %CV", false)
			};

			// Must run after AdditionalHeaders is assigned; moved above it, the delegate would
			// receive null instead of the header list.
			_intelliflexImportMethod = new IntelliflexImportMethod(ImportMethodName, AdditionalHeaders);
		}

		/// <summary>
		/// Returns the delegate's answer as is; no check is added here.
		/// </summary>
		public bool CheckCompatibility(IImportFile file, IImportContext context)
		{
			return _intelliflexImportMethod.CheckCompatibility(file, context);
		}

		/// <summary>
		/// Uses the same delegate instance, so the import applies the headers fixed at
		/// construction.
		/// </summary>
		public ICustomImportResult Import(IImportFile file, IImportContext context)
		{
			return _intelliflexImportMethod.Import(file, context);
		}
	}
}
