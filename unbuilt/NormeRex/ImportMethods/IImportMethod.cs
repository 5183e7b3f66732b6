/*
 * Declares import contracts: a provider lists method references and resolves one to an importer of
 * double values, which imports one or several files under an ImportContext and accepts a specific
 * culture.
 */
using System.Collections.Generic;
using System.Globalization;
using NormeRex.Data;
using NormeRex.Data.Xml;

namespace NormeRex.ImportMethods
{
	public interface IImportMethodProvider
	{
		IEnumerable<ImportMethodRef> GetImportMethods();
		IImportMethod<double> GetImportMethod(ImportMethodRef methodRef);
	}

	public interface IImportMethod<T>
	{
		ImportMethod Method { get; }
		string Name { get; }
		bool IsFallback { get; }
		int Priority { get; }
		ImportResult<T> Import(string filePath, ImportContext context);
		ImportResult<T> ImportMultipleFiles(IEnumerable<string> files, ImportContext context);
		void SetSpecificCulture(CultureInfo cultureInfo);
	}
}
