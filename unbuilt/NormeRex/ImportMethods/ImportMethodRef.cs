/*
 * Serializable record of a custom import plug-in: where its assembly lives, plus the plug-in's
 * type name and settings.
 */
using System;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// Serializable information about a custom import method.
	/// </summary>
	[Serializable]
	public class ImportMethodRef
	{
		public ImportMethodRef(string assemblyPath, IImportMethod<double> plugIn)
		{
			AssemblyPath = assemblyPath;
			// Copies values out of the plug-in so that the record holds no reference to the
			// plug-in instance.
			TypeName = plugIn.GetType().FullName;
			Method = plugIn.Method;
			Priority = plugIn.Priority;
			IsFallback = plugIn.IsFallback;
		}

		public string AssemblyPath { get; }
		public string TypeName { get; }
		public ImportMethod Method { get; }

		public int Priority { get; }

		public bool IsFallback { get; }
	}
}
