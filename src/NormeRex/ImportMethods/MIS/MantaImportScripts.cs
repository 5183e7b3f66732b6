/*
 * Imports measurement files by running external import scripts, under the MIS import method.
 * MantaImportScripts is the plug-in entry point; each call builds a MeasurementsImportProcessor,
 * which walks the candidate scripts through a MantaImportScriptsEnumerator, runs each one and
 * turns its plate data into PMC containers and a SupportedMeasurements description. The processor
 * reads script results through _importScripting, which is taken from the current enumerator, so
 * the enumerator and that object are always replaced together. A script is accepted only if its
 * plates convert, its measurements match the context's measurements (unless unrestricted) and all
 * its matrices share one type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using log4net;
using MANTAENUMSLib;
using MATRIXDATALib;
using MIMPORTSLib;
using NormeRex.Common;
using NormeRex.Data;
using NormeRex.Data.Import;
using NormeRex.Data.Import.Exceptions;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.ImportMethod;
using Matrix = NormeRex.Data.Xml.Matrix;

namespace NormeRex.ImportMethods.MIS
{
	public class MantaImportScripts : IImportMethod
	{
		public ImportMethod Method
		{
			get { return MeasurementsImportProcessor.Method; }
		}

		public string Name
		{
			get { return Method.ToString(); }
		}

		public bool IsFallback { get; } = false;

		public int Priority { get; } = 1;

		public IImportResult Import(IImportFile fileToImport, IImportContext context)
		{
			using (var processor = new MeasurementsImportProcessor(context))
			{
				return processor.Import(fileToImport);
			}
		}

		public IImportResult ImportMultipleFiles(IEnumerable<IImportFile> files, IImportContext context)
		{
			using (var processor = new MeasurementsImportProcessor(context))
			{
				return processor.ImportMultiple(files);
			}
		}

		/// <summary>
		/// Has no effect: culture is not used anywhere in this import path.
		/// </summary>
		public void SetSpecificCulture(CultureInfo cultureInfo)
		{
		}

		/// <summary>
		/// Owns the script enumerator for one import call, and releases it when disposed or
		/// finalized.
		/// </summary>
		private class MeasurementsImportProcessor : IDisposable
		{
			public static readonly ImportMethod Method = ImportMethod.MIS;

			/// <summary>
			/// Holds the matrices and layout the imported data must match; when it is null or has
			/// no wells, comparison against it is skipped.
			/// </summary>
			private readonly IImportContext _context;
			private readonly SupportedMeasurements _measurements;
			private readonly bool _isUnrestricted;
			private MantaImportScriptsEnumerator _scriptsEnumerator;
			private IImportScript _importScripting;
			private readonly NormeRex.Data.Import.MISConfig _config;
			/// <summary>
			/// Set when the configured script file exists, so only that script is tried.
			/// </summary>
			private bool _useSingleScript = false;

			public MeasurementsImportProcessor(IImportContext context)
			{
				_context = context;
				_measurements = context.Measurements;
				// Unrestricted means there are no expected measurements to check against, so
				// ValidateConfiguration only checks plate conversion and matrix types.
				_isUnrestricted = _measurements == null || _measurements.GetNumWells() < 1;

				_config = context.Settings.MISConfig ?? new NormeRex.Data.Import.MISConfig();

				_scriptsEnumerator = new MantaImportScriptsEnumerator();
				_importScripting = _scriptsEnumerator.ImportScripting;

				// When a configured script path exists on disk, the enumerator is narrowed to that
				// one script.
				if (File.Exists(_config.ImportScriptFilePath))
				{
					_scriptsEnumerator.SetScriptCollectionOverride(new[]
																{
																	_config.ImportScriptFilePath
																});

					_useSingleScript = true;
				}
			}

			/// <summary>
			/// Picks one script for the file and returns its converted data. If more than one
			/// script is compatible, it throws instead of choosing.
			/// </summary>
			public IImportResult Import(IImportFile fileToImport)
			{
				if (_context.DataType != DataType.Measurements)
				{
					return new ImportResult(
						String.Format("{0} data type is not supported by this version of the plugin.", _context.DataType), Method);
				}

				// In first-compatible or single-script mode, the first script that runs and
				// validates wins, without checking for ambiguity.
				if ((_config.UseFirstCompatibleScript) || (_useSingleScript))
				{
					return ProcessEnumerationFor(fileToImport);
				}

				// find some compatible scripts
				string errorMessage = null;
				var foundScripts = new List<ImportScriptData>();
				// Each step of the enumeration stands for one script; DoImport2 then runs it on
				// the file, through the shared _importScripting.
				foreach (string scriptFilePath in _scriptsEnumerator.Enumerate(fileToImport.Path))
				{
					if (_importScripting.DoImport2())
					{
						if (_isUnrestricted == false)
						{
							ImportedConfiguration result;
							errorMessage = ValidateConfiguration(fileToImport, scriptFilePath, out result);
							// A failing script is skipped, but its message is kept, so if no
							// script qualifies, the last failure's text becomes the error.
							if (string.IsNullOrEmpty(errorMessage) == false)
							{
								// data type is not supported, try other compatible script if any
								continue;
							}
						}

						// The second argument flags scripts whose PlateHeight is -1, the same
						// marker ProcessPlates passes on to the conversion.
						foundScripts.Add(new ImportScriptData(scriptFilePath, _importScripting.PlateHeight == -1, Method, ""));
					}
				}

				// for next step
				ResetScriptEnumerator();

				if (foundScripts.Count > 1)
				{
					Logger.Write.Debug(string.Format("{0} matching import scripts found.", foundScripts.Count));
					throw new
						AmbiguousImportScriptException("Custom exception enumerating compatible import scripts.", foundScripts.ToArray());
				}

				if (foundScripts.Count == 1)
				{
					Logger.Write.Debug(string.Format("Single matching import script found: {0}.", foundScripts.First().FilePath));

					// Restricts the fresh enumerator to the single matching script, so
					// ProcessEnumerationFor runs and validates only that one.
					_scriptsEnumerator.SetScriptCollectionOverride(new[] { foundScripts.First().FilePath });

					return ProcessEnumerationFor(fileToImport);
				}

				return FailedImportResult(DataType.Measurements, errorMessage, fileToImport.Path);
			}

			/// <summary>
			/// Tries each script enumerated for the first file against every file. The first script
			/// that loads and validates for all of them gives one combined result.
			/// </summary>
			public IImportResult ImportMultiple(IEnumerable<IImportFile> filePaths)
			{
				var files = filePaths.ToList();

				if (files.Any() == false)
				{
					return new ImportResult("Files list is empty.", Method);
				}

				if (_context.DataType != DataType.Measurements)
				{
					return new ImportResult(
						String.Format("{0} data type is not supported by this version of the plugin.", _context.DataType), Method);
				}
				
				string validationMessage = null;
				var results = new List<ImportedConfiguration>();
				var metas = new List<List<MetaData>>();
				// Scripts are found from the first file's path only; LoadFileAndScript then
				// applies each script to every file in turn.
				foreach (var scriptFilePath in _scriptsEnumerator.Enumerate(files.First().Path))
				{
					var skipScript = false;
					// The lists are cleared per script, so results from a script that failed
					// partway are never merged.
					results.Clear();
					metas.Clear();

					foreach (var file in files)
					{
						if ((_scriptsEnumerator.LoadFileAndScript(file.Path, scriptFilePath) == false) || (_importScripting.DoImport2() == false))
						{
							skipScript = true;
							break;
						}

						ImportedConfiguration result;
						validationMessage = ValidateConfiguration(file, scriptFilePath, out result);
						if (string.IsNullOrEmpty(validationMessage) == false)
						{
							skipScript = true;
							break;
						}

						// do not allow multiple plates imports
						if (result.Data.NumContainers != 1)
						{
							// A multi-plate file ends the whole call at once, and no further
							// scripts are tried.
							return new ImportResult(String.Format("{0} contains more than 1 plate and is not allowed in multiple files import.", file.Path), Method);
						}
						
						if (results.Any())
						{
							string scriptValidationMessage;
							// Every later file is compared with the first file's measurements, so
							// all plates share one layout. A mismatch reported by Compare throws
							// rather than skipping the script.
							if (ValidateActualMeasurements(results.First().Measurements, result.Measurements, out scriptValidationMessage) == false)
							{
								skipScript = true;
								break;
							}
						}

						results.Add(result);
						metas.Add(ProcessMeta(_importScripting, file));
					}

					if (skipScript == false)
					{
						// Merges the single plate from each file into one container set, in file
						// order.
						var pmc = new Containers<double>(results.SelectMany(d => d.Data.AsEnumerable()), null);

						return new ImportResult(Method, DataType.Measurements)
						{
							MetaData = results.SelectMany((d, i) =>
											   MetaDataHelper.AppendNamePrefix(metas[i],
																			   String.Format("Plate {0}", i))).ToArray(),
							ImportedData = pmc, Measurements = results[0].Measurements,
							ImportedMethodDescription = _importScripting.ImportDescription, ScriptFilePath = scriptFilePath
						};
					}
				}

				// validationMessage holds the last validation failure, if any, which
				// FailedImportResult prefers over its generic text.
				return FailedImportResult(DataType.Measurements, validationMessage);
			}

			/// <summary>
			/// Disposes the current enumerator and rebuilds it, along with _importScripting,
			/// applying the same configured-script override as the constructor.
			/// </summary>
			private void ResetScriptEnumerator()
			{
				if (_scriptsEnumerator != null)
				{
					_scriptsEnumerator.Dispose();
				}

				_scriptsEnumerator = new MantaImportScriptsEnumerator();
				_importScripting = _scriptsEnumerator.ImportScripting;

				if (File.Exists(_config.ImportScriptFilePath))
				{
					_scriptsEnumerator.SetScriptCollectionOverride(new[]
																{
																	_config.ImportScriptFilePath
																});

					_useSingleScript = true;
				}
			}

			/// <summary>
			/// Returns the first script that both runs and validates; otherwise it fails with the
			/// last validation message.
			/// </summary>
			private IImportResult ProcessEnumerationFor(IImportFile fileToImport)
			{
				string errorMessage = null;
				foreach (string scriptFilePath in _scriptsEnumerator.Enumerate(fileToImport.Path))
				{
					if (_importScripting.DoImport2())
					{
						ImportedConfiguration result;
						errorMessage = ValidateConfiguration(fileToImport, scriptFilePath, out result);
						if (string.IsNullOrEmpty(errorMessage))
						{
							return PackImportResult(result);
						}
					}
				}

				return FailedImportResult(DataType.Measurements, errorMessage, fileToImport.Path);
			}

			/// <summary>
			/// Converts the current script's output and checks it. It returns null on success with
			/// result set, or the failure message with result left null.
			/// </summary>
			private string ValidateConfiguration(IImportFile filePath, string importScriptPath, out ImportedConfiguration result)
			{
				result = null;

				Containers<double> pmc;
				SupportedMeasurements scriptMeasurements;
				string validationMessage;
				// The measurement comparison runs only when restricted and only after conversion
				// succeeded, since scriptMeasurements is null on failure.
				if (ProcessPlates(_importScripting, out pmc, out scriptMeasurements, out validationMessage) == false ||
					(_isUnrestricted == false && ValidateActualMeasurements(_measurements, scriptMeasurements, out validationMessage) == false))
				{
					return validationMessage;
				}
				
				result = new ImportedConfiguration(filePath, importScriptPath, pmc, scriptMeasurements);
				return null;
			}

			/// <summary>
			/// A Compare mismatch throws MeasurementsIncompatibleException carrying the actual
			/// measurements; only the matrix-type check below reports through errorMessage.
			/// </summary>
			private static bool ValidateActualMeasurements(SupportedMeasurements expectedMeasurements,
															SupportedMeasurements actualMeasurements, out string errorMessage)
			{
				var checkRes = expectedMeasurements.Compare(actualMeasurements);
				if (checkRes.AreEqual == false)
				{
					throw new
						MeasurementsIncompatibleException(
						checkRes.ErrorMessage, actualMeasurements, Method.ToString());
				}

				return CheckMatrixTypes(actualMeasurements?.Matrices, out errorMessage);
			}

			/// <summary>
			/// In the measurements and with kinetics, we can have multiple matrices. These all have to be the same MatrixType, and also need to match the measurements matrixtype.
			/// This method assumes that the matrices have already been constructed, as this would occur with plate data. However, if we make it so that some plates dont have to be
			/// measured, then we need to adapt this method where required.
			/// </summary>
			private static bool CheckMatrixTypes(Matrix[] matrices, out string errorMessage)
			{
				errorMessage = null;
				if (matrices == null)
				{
					errorMessage = "Measurements contain no resolved matrices";
					return false;
				}
				// An empty array passes, since zero distinct types is not more than one; two
				// matrices of different types fail.
				if (matrices.Select(x => x.Type).Distinct().ToArray().Length > 1)
				{
					errorMessage = "MIS can only support importing where all matrices are the same type";
					return false;
				}

				return true;
			}

			/// <summary>
			/// Unlike the multi-file result, this one also carries RawData from the script.
			/// </summary>
			private IImportResult PackImportResult(ImportedConfiguration imported)
			{
				return new ImportResult(Method, DataType.Measurements)
				{
					MetaData = ProcessMeta(_importScripting, imported.FilePath).ToArray(), RawData = _importScripting.DataToImport, ImportedData = imported.Data,
					Measurements = imported.Measurements,
					ImportedMethodDescription = _importScripting.ImportDescription, ScriptFilePath = imported.ImportScriptFilePath
				};
			}

			/// <summary>
			/// A non-empty message passed in is used as is; otherwise a generic "no script found"
			/// text is built, naming the file when one is given.
			/// </summary>
			private static IImportResult FailedImportResult(DataType dataType, string importSuccessButIncompatibleErrorMessage, string fileToImport = null)
			{
				string error;
				if (!string.IsNullOrEmpty(importSuccessButIncompatibleErrorMessage))
				{
					error = importSuccessButIncompatibleErrorMessage;
				}
				else
				{
					error = fileToImport == null
					? String.Format("No ImportScript found to match files with type: {0}.", dataType)
					: String.Format("No ImportScript found to match file: {0} with type: {1}.", fileToImport, dataType);
				}
				
				return new ImportResult(error, Method);
			}

			/// <summary>
			/// Converts plate data of a given import script
			/// to a measurements description and PMC measurements data.
			/// </summary>
			private static bool ProcessPlates(IImportScript importScripting, out Containers<double> pmc, out SupportedMeasurements measurements, out string errorMessage)
			{
				pmc = null;
				measurements = null;
				errorMessage = null;

				PlatesData plates = importScripting.DoImport2PlatesData as PlatesData;

				// The names line up with matrix indices from 0 and are materialised before
				// conversion.
				var matrixNames = GetMatrixNames(importScripting).ToList();

				try
				{
					Matrix[] matrices;
					// The spectrum flag comes from the script's reading type, and PlateHeight -1
					// is passed as a separate flag.
					pmc = PlatesDataToPmc.Convert(plates, matrixNames, 
						(READINGTYPE)importScripting.ReadingType == READINGTYPE.READINGTYPE_SPECTRUM, 
					    importScripting.PlateHeight == -1, out matrices);
					
					measurements = new SupportedMeasurements(matrices, importScripting.PlateWidth, importScripting.PlateHeight, false, importScripting.PlateHeight == -1);
				}
				catch (Exception ex)
				{
					errorMessage = ex.Message;
					return false;
				}

				return true;
			}

			private static IEnumerable<string> GetMatrixNames(IImportScript importScripting)
			{
				#region Get matrix name

				for (int i = 0; i < importScripting.NumMatrices; i++)
				{
					string matrixName = importScripting.get_ImportedMatrixName(i);
					if (string.IsNullOrEmpty(matrixName) == false)
					{
						yield return matrixName;
					}
					else if (importScripting.NumMatrices == 1)
					{
						yield return "Raw";
					}
					else
					{
						yield return string.Format("Raw{0}", i + 1);
					}
				}

				#endregion
			}

			/// <summary>
			/// Converts MIS experiment parameters to IMetaData.
			/// </summary>
			private static List<MetaData> ProcessMeta(IImportScript importScripting, IImportFile file)
			{
				// Script parameters come first; default file metadata is added only when no entry
				// with the same ShortName exists yet, compared case-sensitively.
				var meta = GetAdditionalParamData(importScripting).ToList();

				foreach (var metaData in file.GetDefaultMetaData())
				{
					if (meta.Exists(m => m.ShortName.Equals(metaData.ShortName)) == false)
					{
						meta.Add(metaData);
					}
				}

				return meta;
			}

			private static IEnumerable<MetaData> GetAdditionalParamData(IImportScript importScripting)
			{
				#region Get additional data

				// Additional parameters are read from index 1 to NumAdditionalParams inclusive,
				// unlike the matrix indices, which start at 0.
				for (int i = 1; i <= importScripting.NumAdditionalParams; ++i)
				{
					string additionalParamData = importScripting.get_AdditionalParamData(i);
					int indexOfNullChar = additionalParamData.IndexOf("\0", StringComparison.Ordinal);
					// The value is cut at its first NUL character, so "abc\0xyz" becomes "abc".
					if (indexOfNullChar > -1)
					{
						additionalParamData = additionalParamData.Remove(indexOfNullChar);
					}

					Logger.Write.Info(
									  string.Format(
													   "{0}:{1}",
 importScripting.get_AdditionalParamLongName(i),
												   additionalParamData));

					yield return new MetaData(importScripting.get_AdditionalParamLongName(i), importScripting[i], additionalParamData);
				}

				#endregion
			}

			#region Implementing IDisposable

			/// <summary>
			/// Only the current enumerator is disposed, because ResetScriptEnumerator already
			/// disposed any earlier one. Exceptions are swallowed so that Dispose and the finalizer
			/// never throw.
			/// </summary>
			private void ReleaseUnmanagedResources()
			{
				try
				{
					_scriptsEnumerator.Dispose();
				}
				catch { }
			}

			public void Dispose()
			{
				ReleaseUnmanagedResources();
				GC.SuppressFinalize(this);
			}

			~MeasurementsImportProcessor()
			{
				ReleaseUnmanagedResources();
			}

			#endregion
		}

		/// <summary>
		/// Holds the outcome of one validated script run: the source file, the script path, the
		/// converted containers and the measurements derived from them.
		/// </summary>
		private class ImportedConfiguration
		{
			public ImportedConfiguration(IImportFile filePath, string importScriptFilePath, Containers<double> data, SupportedMeasurements measurements)
			{
				FilePath = filePath;
				ImportScriptFilePath = importScriptFilePath;
				Data = data;
				Measurements = measurements;
			}

			public IImportFile FilePath { get; }
			public string ImportScriptFilePath { get; }
			public Containers<double> Data { get; }
			public SupportedMeasurements Measurements { get; }
		}
	}
}
