/*
 * Everything an import method receives besides the file: the data type, the supported
 * measurements, the layout, the settings, the import configuration, storage and a log.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	using NormeRex.Data;
	using NormeRex.Data.Import;
	using static NormeRex.Data.Layout.LayoutDetails;
	using NormeRex.Data.Xml;
	using NormeRex.PlugIns.Configuration;
	using NormeRex.PlugIns.Logging;

	public interface IImportContext
	{
		DataType DataType { get; }
		SupportedMeasurements Measurements { get; }
		BaseLayout Layout { get; }
		ImportMethodSettings Settings { get; }
		ImportConfig ImportConfig { get; }
		IPrimitiveStorage Storage { get; }
		ILog Log { get; }
	}
}
