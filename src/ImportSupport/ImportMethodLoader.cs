/*
 * Loads an assembly from a file path and finds every concrete type in it that implements
 * IImportMethod. It then creates each such type through the plug-in factory and wraps the instance
 * in an ImportMethodRef tied to that path. An assembly that cannot be loaded, or a class that
 * cannot be created, is logged as a warning and skipped, so callers get whatever methods did load.
 * Deriving from MarshalByRefObject lets an instance be used across an AppDomain boundary by
 * reference.
 */
namespace ImportSupport
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using NormeRex.PlugIns;
	using NormeRex.PlugIns.ImportMethod;
	using NormeRex.PlugIns.Logging;
	using NormeRex.Desktop.DataImport;

	internal class ImportMethodLoader : MarshalByRefObject
	{
		private readonly IPlugInFactory plugInFactory;
		private readonly ILog log;

		private readonly Type methodType = typeof (IImportMethod);

		public ImportMethodLoader(IPlugInFactory plugInFactory, ILog log)
		{
			if (plugInFactory == null)
				throw new ArgumentNullException("plugInFactory");

			this.plugInFactory = plugInFactory;
			this.log = log ?? throw new ArgumentNullException("log");
		}

		private IPlugInFactory PlugInFactory
		{
			get { return plugInFactory; }
		}

		private ILog Log
		{
			get { return log; }
		}

		private Type MethodType
		{
			get { return methodType; }
		}

		/// <summary>
		/// ToArray runs the lazy enumeration here, so every plug-in instance exists before this
		/// returns. An assembly that fails to load gives an empty array, not an exception.
		/// </summary>
		public ImportMethodRef[] LoadImportMethods(string assemblyPath)
		{
			return EnumerateMethods(assemblyPath).ToArray();
		}

		private IEnumerable<ImportMethodRef> EnumerateMethods(string assemblyPath)
		{
			foreach (string className in ListMethods(assemblyPath))
			{
				IImportMethod method = CreateImportMethod(assemblyPath, className);
				// A class whose creation failed was already logged, so it is skipped and the
				// remaining classes are still tried.
				if (method == null)
					continue;

				yield return new ImportMethodRef(assemblyPath, method);
			}
		}

		private IImportMethod CreateImportMethod(string assemblyPath, string className)
		{
			try
			{
				return PlugInFactory.LoadAndCreatePlugIn<IImportMethod>(assemblyPath, className);
			}
			catch (Exception exc)
			{
				Log.Warn(string.Concat("Class \"", className, "\" from \"", assemblyPath, "\" could not be initialized."), exc);
				return null;
			}
		}

		private IEnumerable<string> ListMethods(string assemblyPath)
		{
			try
			{
				var assembly = System.Reflection.Assembly.LoadFrom(assemblyPath);

				// Abstract types are dropped because they cannot be instantiated; only their
				// concrete implementations are created.
				var types = assembly.GetTypesImplementing(MethodType)
					.Where(
						x =>
							!x.IsAbstract);

				return types.Select(x => x.FullName);
			}
			catch (Exception exc)
			{
				Log.Warn("Assembly \"" + assemblyPath + "\" could not be loaded.", exc);
				return Enumerable.Empty<string>();
			}
		}
	}
}
