/*
 * Describes export wizard options: file name numbering, default text encoding and custom exports.
 */
namespace NormeRex.PlugIns.Configuration
{
	using System.Text;
	using Data.Xml;

	public interface IExportWizardSettings
	{
		bool AppendNumberToFileName { get; set; }
		Encoding DefaultEncoding { get; }
		ExportWizardSettingsExport[] CustomExports { get; }
	}
}
