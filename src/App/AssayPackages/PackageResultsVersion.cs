using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.IO;
using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.Packages;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace App.AssayPackages {
	/// <summary>
	///   Represents a specific version of processed, but unapproved results.
	/// </summary>
	internal class PackageResultsVersion : IAssayPackageResultsVersion, IEquatable<IAssayPackageResultsVersion>
	{
		/// <summary>
		///   The <see cref="IFileStorage" /> instance used to read all required files.
		/// </summary>
		private readonly IFileStorage fileStorage;

		/// <summary>
		///   The <see cref="ILog" /> instance used to log any errors that occur while interacting with the file system.
		/// </summary>
		private readonly ILog log;

		/// <summary>
		///   The storage file system results folder we're reading from/writing to.
		/// </summary>
		private readonly string path;

		/// <summary>
		///   The version calculated from the <see cref="Path" />.
		/// </summary>
		private readonly int version;

		/// <summary>
		///   Creates a new instance of the <see cref="PackageResultsVersion" /> class.
		/// </summary>
		/// <param name="fileStorage">
		///   The <see cref="IFileStorage" /> instance used to read all required files.
		/// </param>
		/// <param name="log">
		///   The <see cref="ILog" /> instance used to log any errors.
		/// </param>
		/// <param name="path">
		///   The path to the results we are to interact with.
		/// </param>
		public PackageResultsVersion(IFileStorage fileStorage, ILog log, string path)
		{
			// Set internal properties.
			this.fileStorage = fileStorage;
			// Version is derived from the last path segment, so "…\3" gives 3 and a non-numeric
			// segment such as "nuv" gives 0.
			this.log = log;
			this.path = path;
			version = ParseVersion( path );
		}

		/// <summary>
		///   Gets the file system to use for operations.
		/// </summary>
		private IFileStorage FileStorage
		{ get { return fileStorage; } }

		/// <summary>
		///   Gets a value indicating if this version of the results exist on disk.
		/// </summary>
		public bool Exists
		{ get { return Directory.Exists( path ); } }

		/// <summary>
		///   Gets the path to this version of the results.
		/// </summary>
		public string Path
		{ get { return path; } }

		/// <summary>
		///   The version of results this is.
		/// </summary>
		public int Version
		{ get { return version; } }

		/// <summary>
		///   The log in which to write log entries.
		/// </summary>
		private ILog Log
		{ get { return log; } }

		/// <summary>
		///   The assay protocol file path.
		/// </summary>
		public string AssayProtocolFilePath
		{ get { return FindFile( ".assay-protocol", path ); } }

		/// <summary>
		///   The path to the assay run result file.
		/// </summary>
		public string AssayRunDetailsFilePath
		{ get { return FindFile( ".assayRunDetails.xml", path ); } }

		/// <summary>
		///   The path to the assay run report file.
		/// </summary>
		public string ReportFilePath
		{ get { return FindFile( ".report.xml", path ); } }

		/// <summary>
		///   The path to the evaluation result file.
		/// </summary>
		public string EvaluationResultFilePath
		{ get { return FindFile( ".evaluationresult.xml", path ); } }

		/// <summary>
		///   File paths to the assay run result analysis control files (0-many).
		/// </summary>
		public IEnumerable<string> AnalysisControlFilePaths
		{ get { return Directory.GetFiles( path, "*.analysiscontrol.xml" ); } }

		/// <summary>
		///   File paths to any files that are considered side files for the report.
		/// </summary>
		public IEnumerable<string> ReportSideFilePaths
		{
			get
			{
				// When no report file exists ReportFilePath is null or empty, GetFileName passes
				// that through, and the empty pattern below is used.
				string pattern = System.IO.Path.GetFileName( ReportFilePath );
				// For "run.report.xml" the pattern becomes "run*.*", which matches the report
				// itself and every file sharing its base name, such as "run.calculationLog.xml".
				pattern = pattern?.Replace( ".report.xml", "*.*" ) ?? "";
				return Directory.GetFiles( path, pattern, SearchOption.TopDirectoryOnly );
			}
		}

		/// <summary>
		///   Gets run details included in this version of the results.
		/// </summary>
		/// <returns></returns>
		public AssayRunDetails GetRunDetails()
		{ return ModelSerializer.DeserializeString<AssayRunDetails>( FileStorage.ReadAllText( AssayRunDetailsFilePath ) ); }

		/// <summary>
		///   Gets evaluation results included in this version of the results.
		/// </summary>
		/// <returns></returns>
		public EvaluationResults GetEvaluationResults()
		{ return ModelSerializer.DeserializeString<EvaluationResults>( FileStorage.ReadAllText( EvaluationResultFilePath ) ); }

		/// <summary>
		///   Gets the calculation logs for these results.
		/// </summary>
		/// <returns></returns>
		public ICalculationLogs GetCalculationLogs()
		{
			// Read once into a local because ReportFilePath enumerates the folder on every access.
			string reportFilePath = ReportFilePath;
			if (string.IsNullOrEmpty( reportFilePath ))
			{
				// Without a report there is no base name from which to derive log file names.
				return null;
			}

			// Get the xml-style logs, or if that failed, the plain text logs.
			return LoadXmlLogs( reportFilePath ) ?? LoadPlainTextLogs( reportFilePath );
		}

		/// <summary>
		///   Attempts to load the calculation logs as xml.
		/// </summary>
		private ICalculationLogs LoadXmlLogs(string reportFilePath)
		{
			// The XML log is tried first; a null return here is what lets GetCalculationLogs fall
			// back to the plain-text logs.
			string content = LoadLogFile( reportFilePath, ".calculationLog.xml" );
			return content == null ? null : new XmlLogs( ModelSerializer.DeserializeString<CalculationLogs>( content ) );
		}

		/// <summary>
		///   Attempts to load the calculation logs as plain-text.
		/// </summary>
		private ICalculationLogs LoadPlainTextLogs(string reportFilePath)
		{
			string
			text = LoadLogFile( reportFilePath, ".calculationLog.txt" ),
			errorText = LoadLogFile( reportFilePath, ".errorLog.txt" );

			// Either file alone is enough; PlainTextLogs may receive null for the one that is
			// missing.
			if (text != null || errorText != null)
			{
				return new PlainTextLogs( text, errorText );
			}

			return null;
		}

		/// <summary>
		///   Attempts to load the calculation log file from file system.
		/// </summary>
		/// <param name="reportFilePath">
		///   The file path to the report.
		/// </param>
		/// <param name="fileExtension">
		///   The extension of the log file.
		/// </param>
		/// <returns>
		///   The file contents of the calculation log (if it was found), otherwise null.
		/// </returns>
		private string LoadLogFile(string reportFilePath, string fileExtension)
		{
			// The log name swaps the report suffix, so "run.report.xml" gives
			// "run.calculationLog.xml"; the replace is case-sensitive.
			string logFilePath = reportFilePath.Replace( ".report.xml", fileExtension );
			return FileStorage.FileExists( logFilePath ) ? FileStorage.ReadAllText( logFilePath ) : null;
		}

		/// <summary>
		///   Finds a file in a specific folder, with a given extension at the end of the file name.
		/// </summary>
		/// <param name="fileExtension">
		///   The extension at the end of the file to look for.
		/// </param>
		/// <param name="folder">
		///   The folder to look in.
		/// </param>
		/// <returns>
		///   The first file path in the folder that matches, or an empty string.
		/// </returns>
		private string FindFile(string fileExtension, string folder)
		{
			// Returns null when the folder exists but holds no match, and an empty string only
			// when enumeration throws, so callers must test with IsNullOrEmpty.
			try
			{ return Directory.EnumerateFiles( folder, "*" + fileExtension ).FirstOrDefault(); }
			catch (Exception ex)
			{ Log.Error( "Failed to find a file *" + fileExtension + " in " + folder + ".", ex ); }

			return "";
		}

		/// <summary>
		///   Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="other">
		///   The object to compare with the current object.
		/// </param>
		/// <returns>
		///   true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public bool Equals(IAssayPackageResultsVersion other)
		{ return other != null && StringComparer.OrdinalIgnoreCase.Equals( Path, other.Path ); }

		/// <summary>
		///   Determines whether the specified object is equal to the current object.
		/// </summary>
		/// <param name="obj">
		///   The object to compare with the current object.
		/// </param>
		/// <returns>
		///   true if the specified object is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{ return Equals( obj as IAssayPackageResultsVersion ); }

		/// <summary>
		///   Serves as the default hash function.
		/// </summary>
		/// <returns>
		///   A hash code for the current object.
		/// </returns>
		public override int GetHashCode()
		{ return StringComparer.OrdinalIgnoreCase.GetHashCode( Path ); }

		/// <summary>
		///   Returns a <see cref="string" /> that represents this instance.
		/// </summary>
		/// <returns>
		///   A <see cref="string" /> that represents this instance.
		/// </returns>
		public override string ToString()
		{ return Path; }

		/// <summary>
		///   Gets the version from the trailing number of <see cref="Path" />.
		/// </summary>
		/// <returns>
		///   The extracted version.
		/// </returns>
		private int ParseVersion(string versionPath)
		{ return string.IsNullOrEmpty( versionPath ) || !int.TryParse( System.IO.Path.GetFileName( versionPath ), NumberStyles.Integer, CultureInfo.InvariantCulture, out int result ) ? 0 : result; }

	}
}
