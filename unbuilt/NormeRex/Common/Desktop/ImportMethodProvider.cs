/*
 * Scans the import-methods folder named by the admin data for DLLs, loads each one and creates
 * every type that supports IImportMethod<double> through PlugInFactory, pairing each instance with
 * its DLL path. GetImportMethods builds that list, while GetImportMethod later rebuilds one method
 * from a stored reference's path and type name. A DLL that fails to load or initialize is logged
 * as a warning and skipped, so the other DLLs still contribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using NormeRex.Common.Desktop.Configuration;
using NormeRex.ImportMethods;
using NormeRex.PlugIns;

namespace NormeRex.Common.Desktop
{
	/// <summary>
	/// Extracts a list of available new style import methods from the DLLs located in
	/// the Import Methods Directory as called for by the NormeRex Admin File.
	/// </summary>
	[Serializable]
	public class ImportMethodProvider : IImportMethodProvider
	{
		private readonly string _importMethodsFolder;

		public ImportMethodProvider(AdminData adminData)
		{
			if (adminData == null)
			{
				throw new ArgumentNullException("adminData");
			}

			_importMethodsFolder = adminData.GetImportMethodsFolder();
		}

		#region IImportMethodProvider Members

		public IEnumerable<ImportMethodRef> GetImportMethods()
		{
			Type importMethodType = typeof(IImportMethod<double>);
			List<ImportMethodRef> availableMethods = new List<ImportMethodRef>();

			// A missing folder gives an empty array, so the result is an empty list rather than an
			// exception.
			string[] files = Directory.Exists(_importMethodsFolder) ? Directory.GetFiles(_importMethodsFolder, "*.dll") : new string[0];
			for (int i = 0; i < files.Length; i++)
			{
				string file = files[i];

				try
				{
					var assembly = Assembly.LoadFile(file);
					var typesWithInterface = assembly.GetTypes()
						.Where(t => t.DoesTypeSupportInterface(importMethodType))
						.Select(t => t.FullName);
					// The Select chain runs lazily inside AddRange, so an exception while creating
					// any one type ends the scan of this assembly and jumps to the warning below.
					availableMethods.AddRange(typesWithInterface.Select(m => PlugInFactory.LoadAndCreatePlugIn<IImportMethod<double>>(file, m)).Select(m => new ImportMethodRef(file, m)));
				}
				catch (Exception ex)
				{
					Logger.Write.WarnFormat("Assembly \"{0}\" could not be loaded or a contained import method could not be initialized. Exception:\n{1}", file, ex);
				}
			}

			return availableMethods;
		}

		public IImportMethod<double> GetImportMethod(ImportMethodRef methodRef)
		{
			return PlugInFactory.LoadAndCreatePlugIn<IImportMethod<double>>(methodRef.AssemblyPath, methodRef.TypeName);
		}

		#endregion
	}
}
