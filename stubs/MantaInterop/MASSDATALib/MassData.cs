// Stand-in for the COM classes AssayProtocol, AssayResults, AssayResultVersion, AssayResultVersionCollection, AuditList and
// UserFlagged of the legacy instrument software's type library MASSDATALib (no COM here): plain in-memory objects. It
// compiles into the library (not into a stubs project), because it implements the type library's interfaces IAssayResults,
// IAssayResultVersion, IAssayResultVersionCollection and MCOMMONLib's IDazFilePersist.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MANTAENUMSLib;
using MATRIXDATALib;

namespace MASSDATALib
{
    /// <summary>
    /// The legacy software's files (protocols .apr, results .ars) are in its own format, which is not read or written here: a
    /// load leaves the object unloaded (LoadedOK false), a save fails.
    /// </summary>
    public abstract class LegacyFilePersist : MCOMMONLib.IDazFilePersist
    {
        public void FileLoad(string bstrFileName)
        {
            LoadedOK = false;
        }

        public void FileSave(string bstrFileName)
        {
            throw new NotSupportedException("The legacy instrument software's file format is not written here: " + bstrFileName);
        }

        public void FileLoadWithVer(string bstrFileName, int lVersionNum)
        {
            FileLoad(bstrFileName);
        }

        public bool LoadedOK { get; private set; }
    }

    /// <summary>
    /// An assay protocol: its name, well types manager, transform manager (with the template), usage of the readings (the
    /// MHLDLib read configuration), read configuration and reader; the switches of what runs on loading it.
    /// </summary>
    public class AssayProtocol : LegacyFilePersist
    {
        public AssayProtocol()
        {
            TransformManager = new TRANSFORMSLib.TransformManager();
        }

        public string Name { get; set; }

        public object WellTypesManager { get; set; }

        public object TransformManager { get; set; }

        public object MantaUsage { get; set; }

        public object ReadConfiguration { get; set; }

        public object MantaHLD { get; set; }

        public bool AutoLaunch { get; set; }

        public bool AutoExport { get; set; }

        public bool AutoPrint { get; set; }

        public bool ExportText { get; set; }

        public bool UseGLP { get; set; }
    }

    /// <summary>
    /// The results of an assay: its versions (each with the protocol, the raw data and the calculated data), the latest
    /// calculated one and the next one to calculate, and the audit trail. The calculation engine of the legacy software (its
    /// transforms) is not here: Calculate makes the next version the latest calculated one with the raw data as they are and
    /// no calculated matrices (an empty matrix collection a plate).
    /// </summary>
    public class AssayResults : LegacyFilePersist, IAssayResults
    {
        private readonly AssayResultVersionCollection versions = new AssayResultVersionCollection();
        private AssayResultVersion nextUncalculatedVersion = new AssayResultVersion();

        public object AuditTrail { get; set; }

        public object Versions
        {
            get { return versions; }
        }

        public object LatestCalculatedVersion { get; private set; }

        public object NextUncalculatedVersion
        {
            get { return nextUncalculatedVersion; }
        }

        /// <summary>
        /// Starts the results of the protocol on the data given (plates data, or the readings an import made).
        /// </summary>
        public void Init(object assayProtocol, object data)
        {
            nextUncalculatedVersion = new AssayResultVersion { AssayProtocol = assayProtocol, RawData = data };
        }

        public void Calculate()
        {
            AssayResultVersion version = nextUncalculatedVersion;
            var calculated = new PlatesData();
            calculated.Plates = ((version.RawData as PlatesData)?.Plates as IEnumerable ?? new object[0]).Cast<object>()
                .Select(plate => (object)new MatrixDataCollection()).ToArray();
            version.CalculatedData = calculated;
            versions.Add(version);
            LatestCalculatedVersion = version;
            nextUncalculatedVersion = new AssayResultVersion { AssayProtocol = version.AssayProtocol, RawData = version.RawData };
        }
    }

    /// <summary>
    /// One version of the results.
    /// </summary>
    public class AssayResultVersion : IAssayResultVersion
    {
        public object AssayProtocol { get; set; }

        public object CalculatedData { get; set; }

        public object RawData { get; set; }

        /// <summary>
        /// Flags a well of the raw data (its plate, matrix and well, 1-based) with the user status given.
        /// </summary>
        public void Flag(UserFlagged userFlagged)
        {
            var plate = ((RawData as PlatesData)?.Plates as IEnumerable)?.Cast<object>().ElementAtOrDefault(userFlagged.Plate - 1) as IMatrixDataCollection;
            var matrix = plate?.Item(userFlagged.Matrix) as ICommonMatrixData;
            var well = (matrix?.Wells as IEnumerable)?.Cast<object>().ElementAtOrDefault(userFlagged.Well - 1) as IStatusesBase;
            if (well != null)
            {
                well.UserStatus = userFlagged.UserStatus;
            }
        }
    }

    /// <summary>
    /// The versions of the results, oldest first (1-based, as the COM collection's).
    /// </summary>
    public class AssayResultVersionCollection : IAssayResultVersionCollection
    {
        private readonly List<AssayResultVersion> items = new List<AssayResultVersion>();

        public int Count
        {
            get { return items.Count; }
        }

        public void Remove(int lElementNo)
        {
            items.RemoveAt(lElementNo - 1);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal void Add(AssayResultVersion version)
        {
            items.Add(version);
        }
    }

    /// <summary>
    /// An audit trail (empty when new).
    /// </summary>
    public class AuditList
    {
    }

    /// <summary>
    /// A user's flag of one well: its plate, matrix and well (1-based), the matrix type and the status.
    /// </summary>
    public class UserFlagged
    {
        public int Plate { get; set; }

        public int Matrix { get; set; }

        public int Well { get; set; }

        public int MatrixType { get; set; }

        public USERSTATUS UserStatus { get; set; }
    }
}
