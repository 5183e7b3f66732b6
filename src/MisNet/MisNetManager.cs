/*
 * Lets a COM host import a data file through a .NET plug-in that implements IMisNetBridge. The
 * plug-in is loaded from a DLL named after the module, in the script file's folder. IsCompatible
 * always loads a fresh bridge and stores it, while Import reuses the stored bridge when the file
 * path, module and class match the last one created. The stored bridge also feeds
 * NumAdditionalParams and GetAdditionalParam, and Import records the matrix names that
 * GetMatrixName serves. Errors inside either import call are shown in a message box and become a
 * false result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MisNet
{
    [ComVisible(true)]
    [Guid("1819F42E-E753-4a58-8646-9A2BC094991C")]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public class MisNetManager
    {
        #region Private Fields

        /// <summary>
        /// These identify the last bridge created and are set only after the plug-in loaded.
        /// IsSameAsPreviousImport compares against them.
        /// </summary>
        private string _misFilePath;
        private string _moduleName;
        private string _className;
        /// <summary>
        /// Shared by Import, IsCompatible and the parameter accessors. It stays null until one of
        /// the import calls has created a bridge.
        /// </summary>
        private IMisNetBridge _importImpl;
        /// <summary>
        /// The bridge fills this during Import. It is null until then, and NumDefinedMatrixNames
        /// reports that as zero names.
        /// </summary>
        private string[] _matrixNames;

        #endregion

        public MisNetManager()
        {
            
        }

        #region Import

        public bool Import(
            MCREADINGSLib.IReadings readings, 
            string toImportFilePath, 
            string misFilePath, 
            string importScriptText, 
            string moduleName, 
            string className)
        {
            // A null readings object is reported and raised as ArgumentNullException outside the
            // try block. It is the one failure here that reaches the caller as an exception.
            if (readings == null)
            {
                MessageBox.Show("readings is null");
                throw new System.ArgumentNullException();
            }

            try
            {
                var importImpl = CreateImportImplOrReuseExisting(misFilePath, moduleName, className);

                //delegate actual reading to plugin assembly
                return importImpl.Import(readings, toImportFilePath, importScriptText, out _matrixNames);
            }
            catch (Exception ex)
            {
                // The caller only sees false, so the message and stack trace appear in the box.
                var msg = string.Format("{0} {1}", ex.Message, ex.StackTrace);
                MessageBox.Show(msg, "Cannot Import via MisNet", MessageBoxButtons.OK, MessageBoxIcon.Error);

                return false;
            }

        }

        [ComVisible(false)]
        public bool IsCompatible(
            string toImportFilePath, 
            string misFilePath,
            string importScriptText, 
            string moduleName, 
            string className, 
            out ImportInfo importInfo)
        {
            try
            {
                // Unlike Import, this never reuses the previous bridge. The new bridge replaces
                // the stored one, so a later Import with the same arguments runs on this instance.
                _importImpl = CreateImportImpl(misFilePath, moduleName, className);
                return _importImpl.IsCompatible(toImportFilePath, importScriptText, out importInfo);
            }
            catch (Exception ex)
            {
                var msg = string.Format("{0} {1}", ex.Message, ex.StackTrace);
                MessageBox.Show(msg, "Cannot Import via MisNet", MessageBoxButtons.OK, MessageBoxIcon.Error);
                importInfo = null;

                return (false);
            }
        }

        public bool IsCompatible(string toImportFilePath, 
            string misFilePath, 
            string importScriptText, 
            string moduleName,
            string className, 
            out int readingType, 
            out int numPlates, 
            out int plateWidth, 
            out int plateHeight, 
            out int numMatrices)
        {
            ImportInfo importInfo;
            var retval = IsCompatible(toImportFilePath, misFilePath, importScriptText, moduleName, className, out importInfo);
            // If the check threw, importInfo is null and every out value becomes -1. If the bridge
            // itself returned false but still set importInfo, the values are filled.
            if (importInfo != null)
            {   
                readingType = importInfo.ReadingType;
                numPlates = importInfo.NumPlates;
                plateWidth = importInfo.PlateWidth;
                plateHeight = importInfo.PlateHeight;
                numMatrices = importInfo.NumMatrices;
            }
            else
            {
                numMatrices = plateHeight = plateWidth = numPlates = readingType = -1;
            }

            return retval;
        }

        private bool IsSameAsPreviousImport(string misFilePath, string moduleName, string className)
        {
            // An empty stored value means no bridge has been created yet, so the answer is false
            // and a new bridge is loaded.
            if (string.IsNullOrEmpty(_misFilePath))
                return false;
            if (string.IsNullOrEmpty(_moduleName))
                return false;
            if (string.IsNullOrEmpty(_className))
                return false;

            // The comparison is ordinal and case-sensitive, so a path that differs only in letter
            // case loads the plug-in again.
            return (misFilePath == _misFilePath 
                && moduleName == _moduleName 
                && className == _className);
        }

        private IMisNetBridge CreateImportImplOrReuseExisting(string misFilePath, string moduleName, string className)
        {
            if (IsSameAsPreviousImport(misFilePath, moduleName, className))
            {
                // A matching identity with no stored bridge is treated as a program error rather
                // than loading again.
                if (_importImpl == null)
                    throw new InvalidProgramException();

                return _importImpl;

            }
            else
            {
                _importImpl = CreateImportImpl(misFilePath, moduleName, className);
                return _importImpl;
            }
        }

        private IMisNetBridge CreateImportImpl(string misFilePath, string moduleName, string className)
        {
            string assemblyFilePath = GetAssemblyFilePath(misFilePath, moduleName);

            if (!System.IO.File.Exists(assemblyFilePath))
            {
                throw new System.IO.FileNotFoundException("Import NET Assembly does not exist at " + assemblyFilePath);
            }

            // The type is looked up as module.class: module "Foo" and class "Reader" give
            // "Foo.Reader", loaded from Foo.dll.
            var fullClassName = string.Format("{0}.{1}", moduleName, className);
            IMisNetBridge retval = MisNet.PlugInFactory.LoadAndCreatePlugIn<IMisNetBridge>(assemblyFilePath, fullClassName);
            // The identity is recorded only after loading succeeded, so a failed load leaves the
            // previous identity and bridge in place.
            _misFilePath = misFilePath;
            _moduleName = moduleName;
            _className = className;
            return retval;
        }

        public int NumDefinedMatrixNames
        {
            get
            {
                if (_matrixNames == null)
                    return 0;
                else
                    return _matrixNames.Length;
            }
        }

        public string GetMatrixName(int zMatrixNum)
        {
            // Valid indices run from zero to NumDefinedMatrixNames minus one. Before any import,
            // index 0 and above throw ArgumentException.
            if (zMatrixNum >= NumDefinedMatrixNames)
                throw new System.ArgumentException("Matrix number is out of range.");

            return _matrixNames[zMatrixNum];
        }

        private string GetAssemblyFilePath(string misFilePath, string moduleName)
        {
            // "scripts\run.mis" with module "Foo" gives "scripts\Foo.dll". A bare file name has an
            // empty directory, so the scripts directory from MantaPaths is used instead.
            var folderPath = System.IO.Path.GetDirectoryName(misFilePath);

            //Applets w/o MisNet and referenced in MTF will fail with "MisNet.MisNetManager.Import", but
            //it looks like the failure to set the ImpScript_FileName results in the call to 
            //MisNetManager.IsCompatible with toImportFilePath.File.Directory.Path as an empty string.
            if (string.IsNullOrEmpty(folderPath))
            {
                MADMINLib.MantaPaths smp = new MADMINLib.MantaPaths();
                folderPath = smp.IScriptsDir;
            }
            return System.IO.Path.Combine(folderPath, moduleName + ".dll");
        }

        [ComVisible(false)]
        public IEnumerable<string> MatrixNames
        {
            get
            {
                for (int zNum = 0; zNum < NumDefinedMatrixNames; zNum++)
                {
                    var shortName = GetMatrixName(zNum);
                    yield return shortName;
                }

            }
        }

        public int NumAdditionalParams
        {
            get {
                // Reading this before IsCompatible or Import has created a bridge throws
                // InvalidProgramException.
                if (_importImpl == null)
                {
                    throw new InvalidProgramException();
                }

                if (_importImpl.AdditionalParams == null)
                    return 0;

                // Distinct compares short names case-sensitively. "FD", "FD", "X" give 2 unique
                // names against 3 parameters and throw, while "FD" and "fd" pass.
                var uniqueShortNames = _importImpl.AdditionalParams.Select(x => x.ShortName).Distinct();
                var totalShortNames = uniqueShortNames.Count();
                var totalAdditionalParams = _importImpl.AdditionalParams.Count;

                //Check to make sure Additional Params (ShortName) is unique
                if (totalShortNames != totalAdditionalParams)
                {
                    var msg = "All AdditionalParam ShortNames must be unique.  Please check implementation that all imported AdditionalItem Shortname strings are unique.";

                    MessageBox.Show(msg);
                    throw new InvalidDataException(msg);
                }

                return _importImpl.AdditionalParams.Count;
            }
        }

        public void GetAdditionalParam(int zNum, out string shortName, out string longName, out string value)
        {
            if (_importImpl == null)
            {
                throw new InvalidProgramException();
            }

            if (_importImpl.AdditionalParams == null)
            {
                throw new InvalidProgramException();
            }

            // zNum goes straight to the bridge's indexer, unlike the 1-based index used by the
            // macro lookup. All three values come from the same entry.
            shortName = _importImpl.AdditionalParams[zNum].ShortName;
            longName = _importImpl.AdditionalParams[zNum].LongName;
            value = _importImpl.AdditionalParams[zNum].Value;
        }

        [ComVisible(false)]
        public List<AdditionalParam> AdditionalParams
        {
            get 
            {
                if (_importImpl.AdditionalParams == null)
                {
                    return null;
                }
                else
                {
                    // Returns a new list, so changes to it do not reach the bridge. A null list
                    // stays null.
                    return _importImpl.AdditionalParams.ToList();
                }
            }
        }


        #endregion

       
    }
}
