using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.Macro;
using NormeRex.Macro.Desktop;
using NormeRex.PlugIns.Interfaces.Desktop;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System;
using System.Linq;

namespace NormeRex.Packages
{
	/// <summary>
	/// Works out where result files are written, preferring the package's naming config and falling
	/// back to the default config when that config's target folder fails validation.
	/// </summary>
	public class ResultsNamingProvider : IResultsNamingProvider
	{
		/// <summary>
		///   The file name of the results naming config inside a package.
		/// </summary>
		private const string ResultsNamingConfigFileName = "ResultsNaming.filepath.xml";

		/// <summary>
		///   The source of all macros.
		/// </summary>
		private readonly IRootMacroSource macroSource;

		/// <summary>
		///   The assay package used to find results naming modifiers. This will also be used to determine if a temporary path
		///   needs to be used to store intermediate results.
		/// </summary>
		private readonly IAssayPackageExports package;

		/// <summary>
		///   The object used to establish unique target paths.
		/// </summary>
		private readonly TargetPathManager targetPathManager;

		/// <summary>
		///   The log to use while generating results file paths.
		/// </summary>
		private readonly ILog log;

		/// <summary>
		///   Creates a new instance of the <see cref="ResultsNamingProvider" /> class.
		/// </summary>
		public ResultsNamingProvider(IRootMacroSource macroSource, IAssayPackageExports package, TargetPathManager targetPathManager, ILog log)
		{
			this.macroSource = macroSource ?? throw new ArgumentNullException( nameof( macroSource ) );
			this.package = package ?? throw new ArgumentNullException( nameof( package ) );
			this.targetPathManager = targetPathManager ?? throw new ArgumentNullException( nameof( targetPathManager ) );
			this.log = log ?? throw new ArgumentNullException( nameof( log ) );
		}

		/// <summary>
		///   The source of the macros used to resolve file paths.
		/// </summary>
		private IRootMacroSource MacroSource
		{ get { return macroSource; } }

		/// <summary>
		///   The package results naming settings file path comes from.
		/// </summary>
		private IAssayPackageExports Package
		{ get { return package; } }

		/// <summary>
		///   The object used to build unique file paths.
		/// </summary>
		private TargetPathManager TargetPathManager
		{ get { return targetPathManager; } }

		/// <summary>
		///   The log to use for any errors that are encountered.
		/// </summary>
		private ILog Log
		{ get { return log; } }

		/// <summary>
		///   Evaluates the final results path based on the current package.
		/// </summary>
		/// <param name="extension">
		///   The extension to use on the file name.
		/// </param>
		/// <param name="ignoreResultsNamingErrors">
		///   Value indicating if we should ignore error messages that would normally prevent us from using the results naming
		///   settings.
		/// </param>
		/// <returns>
		///   A file path in the storage directory.
		/// </returns>
		public string EvaluateResultsPath(string @extension, bool ignoreResultsNamingErrors = false)
		{
			// The final bool argument is passed as false; the unique path is derived from the
			// config, extension and package macros.
			FilePath resultsNamingConfig = GetOrCreateResultsNamingConfig( ignoreResultsNamingErrors );
			return TargetPathManager.GetUniqueFilePath( resultsNamingConfig, extension, GetMacros(), false );
		}

		/// <summary>
		///   Parses the result naming settings into their final file path.
		/// </summary>
		/// <returns>
		///   A <see cref="FilePath" /> containing all resolved values.
		/// </returns>
		public FilePath ParseNamingSettings()
		{
			// Unlike EvaluateResultsPath this never ignores naming errors, so an invalid target
			// folder always yields the default config here.
			FilePath resultsNamingConfig = GetOrCreateResultsNamingConfig();
			return TargetPathManager.GenerateCleanFilePath( resultsNamingConfig, GetMacros() );
		}

		/// <summary>
		///   Gets the results naming setting as they should currently be defined.
		/// </summary>
		/// <param name="ignoreResultsNamingErrors">
		///   A value indicating if the naming config is valid regardless of the target folder being invalid.
		/// </param>
		/// <returns>
		///   The <see cref="FilePath" /> containing all result naming settings.
		/// </returns>
		public FilePath GetOrCreateResultsNamingConfig(bool ignoreResultsNamingErrors = false)
		{
			// The results naming config file path.
			string resultsNamingConfigFile = Package.GetFilePathConfigPaths().FirstOrDefault( path => System.IO.Path.GetFileName( path ) == ResultsNamingConfigFileName );

			// The config is matched by exact, case-sensitive file name; only the first match is
			// used.
			FilePath resultsNamingConfig;

			// If there was a results naming file, attempt to use it.
			if (!string.IsNullOrEmpty( resultsNamingConfigFile ))
			{
				// Deserialisation errors are not caught here and propagate to the caller instead
				// of falling back to the default.
				resultsNamingConfig = ModelSerializer.DeserializeFile<FilePath>( resultsNamingConfigFile );

				// If we don't require the target folder to be valid, or it is valid already, use the current naming config.
				if (ignoreResultsNamingErrors || IsTargetFolderValid( resultsNamingConfig ))
				{
					return resultsNamingConfig;
				}
			}

			// Create a default results naming config.
			resultsNamingConfig = TargetPathManager.GetDefaultResultsFilePathMacro();

			// And return it to the caller.
			return resultsNamingConfig;
		}

		/// <summary>
		///   Determines whether the target folder is valid.
		/// </summary>
		/// <param name="resultsNamingConfig">
		///   The results naming config for this assay.
		/// </param>
		/// <returns>
		///   A value indicating if the target folder path is valid.
		/// </returns>
		private bool IsTargetFolderValid(FilePath resultsNamingConfig)
		{
			try
			{
				// Validation signals failure by throwing; any exception counts as invalid and is
				// logged only at debug level.
				TargetPathManager.ValidateTargetFolder( resultsNamingConfig.Folder, GetMacros() );
				return true;
			}
			catch (Exception ex)
			{
				Log.Debug( "Validating result naming folder caused error:", ex );
				// But if there was a problem use the default folder logic.
				return false;
			}
		}

		/// <summary>
		///   Gets the macros relative to the package.
		/// </summary>
		/// <returns>
		///   A <see cref="IMacroBundle" /> containing all available macros.
		/// </returns>
		private IMacroBundle GetMacros()
		{ return MacroSource.GetMacros( new MacroContext( (MacroContextTypes)323, KnownMacroStyles.TriBrackets ) ); }
	}
}
