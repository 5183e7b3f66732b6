/*
 * Contract for a disposable audit log that stores user entries as XML text, can export them as XML
 * and delete them all.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface IAuditTrail: IDisposable
	{
		void Initialise(string logFolder, string masterFileName, LogFileInitFrequency fileInitFrequency);

		void AddEntry(object user, string type, string xmlEntry);

		void ExportLogAsXml(string filePath);

		void DeleteAll();
	}
}
