using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.Interfaces
{

	/// <summary>
	/// Checks data files against their certificates. The single-file overloads return a summary
	/// message, and the batch method returns one message per issue found. An explicit certificate
	/// path skips the default lookup of a certificate for the data file. GetCertificateFilePath
	/// gives where that certificate would be for a data file.
	/// </summary>
	public interface ICertificateValidator
	{
		/// <summary>
		/// Validates a file and returns summary message
		/// </summary>
		/// <param name="dataFilePath">Path to the file to validate</param>
		/// <returns>Model containing information related to data validation</returns>		
		string ValidateFile(string dataFilePath);

		/// <summary>
		/// Validates a file and returns summary message
		/// </summary>
		/// <param name="dataFilePath">Path to the file to validate</param>
		/// <param name="certificateFilePath">Predefined certificate path</param>
		/// <returns>Model containing information related to data validation</returns>
		string ValidateFile(string dataFilePath, string certificateFilePath);

		/// <summary>
		/// Validates a file and returns summary message
		/// </summary>
		/// <param name="dataFilePaths">Collection of file paths to validate</param>
		/// <returns>Collection of found issue messages</returns>
		string[] ValidateFiles(System.Collections.Generic.IEnumerable<string> dataFilePaths);

		/// <summary>
		/// Returns certificate file path for the data file.
		/// It does perform a certificate file existence checking.
		/// </summary>
		/// <param name="dataFilePath"></param>
		/// <returns></returns>
		string GetCertificateFilePath(string dataFilePath);

		/// <summary>
		/// Reads the metadata entries stored in the certificate for the given file.
		/// </summary>
		MetaDataData[] GetCertificateMetaData(string filePath);
	}
}
