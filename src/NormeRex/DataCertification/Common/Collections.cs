/*
 * Supplies the fixed set of certification methods offered to callers.
 */
using System.Collections.Generic;
using System.Management;
using System.Security.Cryptography;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Core;
using log4net.Filter;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Microsoft.Win32;
using NormeRex.DataCertification.Common;
using NormeRex.DataCertification.Common.Cryptography;
using NormeRex.DataCertification.Common.Util;

namespace NormeRex.DataCertification.Common
{
	public static class Collections
	{
		/// <summary>
		/// Builds a new list on every call, so a caller may change its copy freely; the order is
		/// plain hash, hash with signature, then signature alone.
		/// </summary>
		public static List<CertificationMethod> GetMethodList()
		{
			return new List<CertificationMethod>
			{
				CertificationMethod.HashSha256,
				CertificationMethod.HashSha256WithDigitalSignature,
				CertificationMethod.DigitalSignature
			};
		}
	}
}
