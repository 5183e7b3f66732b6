/*
 * Gives the certification code file access: reading text and marking an existing file hidden.
 */
using System;
using System.IO;
using System.Linq;
using NormeRex.DataCertification.Gateways;

namespace App.Certification
{
	internal class FileGateway : IFileGateway
	{
		public string ReadFileContent(FileInfo fileInfo)
		{
			var content = "";
			var lines = File.ReadAllLines(fileInfo.FullName);
			// With an empty separator, a file with lines "a" and "b" becomes "a" newline "b"
			// newline, always ending in a newline.
			return string.Join(content, lines.Select(line => line + Environment.NewLine));
		}

		public void HideFile(string destinationFile)
		{
			if (File.Exists(destinationFile))
			{
				File.SetAttributes(destinationFile, FileAttributes.Hidden);
			}
		}
	}
}
