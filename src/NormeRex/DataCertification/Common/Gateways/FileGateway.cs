/*
 * File helpers that read a text file into one string and mark a file hidden.
 */
using System.IO;

namespace NormeRex.DataCertification.Common.Gateways
{
	public static class FileGateway
	{
		public static string ReadFileData(FileInfo fileInfo)
		{
			System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder();
			using (StreamReader streamReader = fileInfo.OpenText())
			{
				string value;
				// AppendLine ends each line with Environment.NewLine, including the last, so the
				// result may differ from the raw file; an empty file yields an empty string.
				while ((value = streamReader.ReadLine()) != null)
				{
					stringBuilder.AppendLine(value);
				}
				streamReader.Close();
			}
			return stringBuilder.ToString();
		}

		public static void HideFile(string destinationFile)
		{
			if (File.Exists(destinationFile))
			{
				// Replaces all attributes with Hidden alone; a missing file is skipped silently.
				File.SetAttributes(destinationFile, FileAttributes.Hidden);
			}
		}
	}
}
