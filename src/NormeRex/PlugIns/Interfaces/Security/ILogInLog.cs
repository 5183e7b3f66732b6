/*
 * Contract for a disposable log of login attempts, lockouts and logouts, kept in a folder under a
 * master file name, exportable as XML and deletable.
 */
using System;

namespace NormeRex.PlugIns.Interfaces.Security
{
	public interface ILogInLog: IDisposable
	{
		void Initialise(string logFolder, string masterFileName, LogFileInitFrequency fileInitFrequency);

		void LogLogInAttempt(object user, bool success, string description);

		void LogUserLockedOut(object user, string description);

		void LogLogOut(object user);

		void ExportLogAsXml(string filePath);

		void DeleteAll();
	}
}
