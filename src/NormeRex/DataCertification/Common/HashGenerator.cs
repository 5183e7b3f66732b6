/*
 * Turns the parts of a certified file (content, name, timestamps, PC fingerprint, identifier) into
 * byte digests using one certification method fixed at construction. Callers set the input
 * properties, then read the matching Hash or Hex property; each read recomputes from the current
 * value, and nothing is cached. The method decides whether GenerateHash uses plain SHA-256 or one
 * of the signed variants, and for the signature methods the constructor initializes
 * DigitalSignature before any hash can be read.
 */
using System;
using System.Security.Cryptography;
using NormeRex.DataCertification.Common;
using NormeRex.DataCertification.Common.Cryptography;
using NormeRex.DataCertification.Common.Util;

namespace NormeRex.DataCertification.Common
{
	public class HashGenerator
	{
		private readonly CertificationMethod cCertificationMethod;

		private string cData;

		private string cFileName;

		private DateTime cCreateDateTime;

		private DateTime cModifyDateTime;

		private string cPcFingerPrint;

		private string cIdentifier;

		public HashGenerator(CertificationMethod certificationMethod)
		{
			cCertificationMethod = certificationMethod;
			// Called only for DigitalSignature and HashSha256WithDigitalSignature, once per
			// construction; plain HashSha256 skips it.
			if (cCertificationMethod == CertificationMethod.DigitalSignature || cCertificationMethod == CertificationMethod.HashSha256WithDigitalSignature)
			{
				DigitalSignature.Initialize();
			}
		}

		public string Data
		{
			get
			{
				return cData;
			}
			set
			{
				cData = value;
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

		public DateTime CreateDateTime
		{
			get
			{
				return cCreateDateTime;
			}
			set
			{
				cCreateDateTime = value;
			}
		}

		public string CreateDateTimeFormatted
		{
			get
			{
				// Twelve-hour clock with an AM/PM designator, using the current culture; a time of
				// 14:05:09 gives 02:05:09 PM for the time part, the same format the timestamp hash
				// properties below use.
				return CreateDateTime.ToString("MM/dd/yyyy hh:mm:ss tt");
			}
		}

		public DateTime ModifyDateTime
		{
			get
			{
				return cModifyDateTime;
			}
			set
			{
				cModifyDateTime = value;
			}
		}

		public string ModifyDateTimeFormatted
		{
			get
			{
				return ModifyDateTime.ToString("MM/dd/yyyy hh:mm:ss tt");
			}
		}

		public string PcFingerPrint
		{
			get
			{
				return cPcFingerPrint;
			}
			set
			{
				cPcFingerPrint = value;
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

		public byte[] DataHash
		{
			get
			{
				return GenerateHash(Data);
			}
		}

		public byte[] FileNameHash
		{
			get
			{
				return GenerateHash(FileName);
			}
		}

		public byte[] CreateDateTimeHash
		{
			get
			{
				return GenerateHash(CreateDateTime.ToString("MM/dd/yyyy hh:mm:ss tt"));
			}
		}

		public byte[] ModifyDateTimeHash
		{
			get
			{
				return GenerateHash(ModifyDateTime.ToString("MM/dd/yyyy hh:mm:ss tt"));
			}
		}

		public byte[] PcFingerPrintHash
		{
			get
			{
				return GenerateHash(PcFingerPrint);
			}
		}

		public byte[] IdentifierHash
		{
			get
			{
				return GenerateHash(Identifier);
			}
		}

		public string DataHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(DataHash);
			}
		}

		public string FileNameHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(FileNameHash);
			}
		}

		public string CreateDateTimeHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(CreateDateTimeHash);
			}
		}

		public string ModifyDateTimeHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(ModifyDateTimeHash);
			}
		}

		public string PcFingerPrintHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(PcFingerPrintHash);
			}
		}

		public string IdentifierHex
		{
			get
			{
				return HexadecimalUtil.HashToHexString(IdentifierHash);
			}
		}

		private byte[] GenerateHash(string data)
		{
			// An enum value outside the three cases is accepted by the constructor and only fails
			// here, on the first hash or hex read.
			switch (cCertificationMethod)
			{
			case CertificationMethod.HashSha256:
				return Sha256Hash.GetHash(data);
			case CertificationMethod.HashSha256WithDigitalSignature:
				return Sha256HashDigitalSignature.GetSignedHash(data);
			case CertificationMethod.DigitalSignature:
				return DigitalSignature.GetSignedHash(data);
			default:
				throw new InvalidOperationException(string.Format("Invalid certification method: {0}", cCertificationMethod));
			}
		}
	}
}
