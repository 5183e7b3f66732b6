/*
 * Holds the state that one wizard session shares: the QualityControl settings object, the target
 * QC file path, and the mode flags and package matrices passed in by the caller. Three factories
 * build it, and each can return null when there is nothing usable. One overload takes a file list
 * and one takes a folder with a search pattern. The third copies an existing QC file to a
 * temporary file through EnhancedSecurity.ProtectedFileCopy, deserializes it, converts it with
 * FromInvariantToCurrent, and then deletes the copy. Every property has a setter, so code holding
 * the context can change it after creation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using NormeRex.Common;
using NormeRex.Data.Persistence;
using NormeRex.Data.Xml;
using NormeRex.Desktop.QualityControl.Model.Helpers;
using NormeRex.Desktop.Shared;


namespace NormeRex.Desktop.QualityControl
{
	public class QualityControlWizardContext
	{
		private Data.Xml.QualityControl _settings;
		private bool _isSaved;
		private string _qcFilePath;
		private bool _isQcTempPath;
		private bool _isOpenedFromMaa;
		private bool _isInMTAMode;
		private List<assayMatrix> _currentPackageMatrices;

		/// <summary>
		/// The constructor is private, so instances come only from the CreateContext factories.
		/// </summary>
		private QualityControlWizardContext ( bool isOpenedFromMaa, bool isInMTAMode )
		{
			_isOpenedFromMaa = isOpenedFromMaa;
			_isInMTAMode = isInMTAMode;
		}

		public Data.Xml.QualityControl Settings
		{
			get { return _settings; }
			set { _settings = value; }
		}

		public bool IsSaved
		{
			get { return _isSaved; }
			set { _isSaved = value; }
		}

		public string QCFilePath
		{
			get { return _qcFilePath; }
			set { _qcFilePath = value; }
		}

		public bool IsQCTempPath
		{
			get { return _isQcTempPath; }
			set { _isQcTempPath = value; }
		}

		public bool IsOpenedFromMAA
		{
			get { return _isOpenedFromMaa; }
			set { _isOpenedFromMaa = value; }
		}

		public bool IsInMTAMode
		{
			get { return _isInMTAMode; }
			set { _isInMTAMode = value; }
		}

		public List<assayMatrix> CurrentPackageMatrices
		{
			get { return _currentPackageMatrices; }
			set { _currentPackageMatrices = value; }
		}

		public static QualityControlWizardContext CreateContext ( string[] fileNames, bool isOpenedFromMAA, bool isInMTAMode = false )
		{
			// Returns null for an empty array. Otherwise each path becomes one
			// QualityControlFilesFile, kept in the same order.
			if ( fileNames.Length == 0 )
				return null;

			return new QualityControlWizardContext ( isOpenedFromMAA, isInMTAMode )
			       	{
			       		Settings = new Data.Xml.QualityControl
			       			{
			       				Files = new QualityControlFiles
			       					{
			       						File = fileNames.Select(s=>new QualityControlFilesFile ( ) { Path = s }).ToArray()
			       					}
			       			}
			       	};
		}

		/// <summary>
		/// The folder, pattern and matrices list are stored as given without checks; the list is
		/// kept by reference.
		/// </summary>
		public static QualityControlWizardContext CreateContext ( string folderPath, string searchPattern, bool isOpenedFromMAA, bool isInMTAMode = false, List<assayMatrix> currentPackageMatrices = null )
		{
			return new QualityControlWizardContext ( isOpenedFromMAA, isInMTAMode )
			       	{
			       		Settings = new Data.Xml.QualityControl
			       			{
			       				Files = new QualityControlFiles
			       					{
			       						Folder = folderPath,
			       						Search = searchPattern
			       					}
			       			},
			       		CurrentPackageMatrices = currentPackageMatrices
			       	};
		}

		public static QualityControlWizardContext CreateContext ( string qcFilePath, bool isTempPath, bool isOpenedFromMAA, bool isInMTAMode = false, List<assayMatrix> currentPackageMatrices = null )
		{
			// The temporary path ends in ".assay-results" and receives the copy that is read
			// below.
			string decryptedTempFile = FilePathHelper.Instance.GenerateTemporaryFilePath(".assay-results");
			try {
				EnhancedSecurity.ProtectedFileCopy(qcFilePath, decryptedTempFile, true, true);
				var settings = decryptedTempFile.DeserializeFile<Data.Xml.QualityControl>();
				// A file that deserializes but has no Files section returns null with no message;
				// only exceptions show the error box.
				if ( settings?.Files != null ) {
					// When isTempPath is true, QCFilePath is set to PathGenerator's default QC
					// path instead of the source path.
					return new QualityControlWizardContext ( isOpenedFromMAA, isInMTAMode ) {
						                                                                         IsQCTempPath = isTempPath,
						                                                                         QCFilePath = isTempPath
							                                                                              ? PathGenerator.Instance.DefaultQCFilePath
							                                                                              : qcFilePath,
						                                                                         Settings = settings.FromInvariantToCurrent(),
						                                                                         CurrentPackageMatrices = currentPackageMatrices
					                                                                         };
				}
				return null;
			}
			catch ( Exception exc ) {
				// Any exception from the copy or the deserialization shows this message, logs the
				// source path and returns null.
				MessageBoxResult result = MessageBox.Show("QC file does not contain valid configuration data.", "Quality Control Wizard", MessageBoxButton.OK, MessageBoxImage.Error);
				Logger.Write.Error(string.Format("Failed to deserialize .qc.xml file: {0}.", qcFilePath), exc);
				return null;
			}
			finally {
				// The finally block runs on every return path. A failed delete is ignored, so it
				// cannot replace the value being returned.
				try {
					File.Delete(decryptedTempFile);
				}
				catch (Exception exc) { }
			}
		}
	}
}
