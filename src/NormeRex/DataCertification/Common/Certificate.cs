/*
 * Plain data holder for six string values describing a certified file: its data, name, creation
 * and modification times, a PC fingerprint and an identifier. Every property is a direct get/set
 * over its backing field, with no validation or conversion.
 */
using System.Security.Cryptography;

namespace NormeRex.DataCertification.Common
{
	public class Certificate
	{
		private string cFileData;

		private string cFileName;

		private string cCreateFileDateTime;

		private string cModifyFileDateTime;

		private string cPCFingerPrint;

		private string cIdentifier;

		/// <summary>
		/// Leaves every field null until the properties are set.
		/// </summary>
		public Certificate()
		{
		}

		public string FileData
		{
			get
			{
				return cFileData;
			}
			set
			{
				cFileData = value;
			}
		}

		public string FileName
		{
			get
			{
				return cFileName;
			}
			set
			{
				cFileName = value;
			}
		}

		public string CreateFileDateTime
		{
			get
			{
				return cCreateFileDateTime;
			}
			set
			{
				cCreateFileDateTime = value;
			}
		}

		public string ModifyFileDateTime
		{
			get
			{
				return cModifyFileDateTime;
			}
			set
			{
				cModifyFileDateTime = value;
			}
		}

		public string PcFingerPrint
		{
			get
			{
				return cPCFingerPrint;
			}
			set
			{
				cPCFingerPrint = value;
			}
		}

		public string Identifier
		{
			get
			{
				return cIdentifier;
			}
			set
			{
				cIdentifier = value;
			}
		}
	}
}
