/*
 * Loads library curve files from disk and reports problems as message strings rather than
 * exceptions. TryGetCurve returns an empty string on success, with the curve set, and a message
 * otherwise, with the curve left null. A path that does not exist is retried by file name inside
 * the assay package's unpacked folder. Reading copies the file to a temporary location, migrates
 * that copy and keeps its text, so the source file itself is never rewritten. As a
 * MarshalByRefObject, instances can be used by reference across application domains.
 */
namespace NormeRex.AnalysisPlugins.MatrixTransform
{
    using System;
    using System.IO;
    using Data.Persistence;
    using PlugIns;
    using PlugIns.Interfaces;
    using PlugIns.Packages;

    public class DiskCurveLibrary : MarshalByRefObject, ICurveLibrary
    {
        private readonly IAssayPackageContent _assayPackageContent;

        public DiskCurveLibrary(IAssayPackageContent assayPackageContent)
        {
            _assayPackageContent = assayPackageContent;
        }

        private IAssayPackageContent AssayPackageContent => _assayPackageContent;

        public string GetCurveName(string curveLocation)
        {
            return Path.GetFileName(curveLocation);
        }

        public string TryGetCurve(string curveLocation, out ICurveReference curve)
        {
            curve = null;
            // A null or empty location fails straight away, before any file system access.
            if (string.IsNullOrEmpty(curveLocation)) return "The Library Curve File was not specified.";

            if (!File.Exists(curveLocation))
            {
                // For example, a missing "D:\old\a.curve.xml" is retried as the unpacked folder
                // joined with "a.curve.xml". With no unpacked folder, only the bare file name is
                // checked, relative to the current directory.
                var fullPathName = TryLoadFileMigratedLocation(curveLocation);
                if (!File.Exists(fullPathName))
                    return "The Library Curve File was not found at " + curveLocation;
                curveLocation = fullPathName;
            }

            curve = LoadCurveFileFromDisk(curveLocation);
            return string.Empty;
        }

        private ICurveReference LoadCurveFileFromDisk(string curveLocation)
        {
            var tempPath = string.Empty;
            try
            {
                // The temp path begins empty, so the finally block's existence check is false if
                // generating the path throws.
                tempPath = Paths.Generate(".curve.xml", tempPath);
                 
                // The file reader can be opened shared but the XmlMigrator rebuilds the file 
                // so copy to the temp file first.
                File.Copy(curveLocation, tempPath);

                XmlMigrator.MigrateFile(tempPath);
                return new CurveReference(File.ReadAllText(tempPath));
            }
            finally
            {
                // Runs even when copying, migration or reading throws, so no temporary copy is
                // left behind.
                if (File.Exists(tempPath))
                    File.Delete(tempPath);
            }
        }

        private string TryLoadFileMigratedLocation(string curveLocation)
        {
            var curveFileName = Path.GetFileName(curveLocation);
            return Path.Combine(GetUnpackedFolder(), curveFileName);
        }

        private string GetUnpackedFolder()
        {
            return AssayPackageContent.Protocol.UnPackedFolder ?? string.Empty;
        }
    }
}
