/*
 * Describes the assay data storage. It holds a data root, a users data root and a flag that tells
 * whether the root is configured, plus read-only paths for each data, settings and script log
 * folder; InitDataRoot takes a root path, and the other two methods return a file filter for a
 * folder path and the page names.
 */
using System.Collections.Generic;

namespace NormeRex.PlugIns.Configuration
{
    public interface IAssayData
    {
        string DataRootFilePath { get; set; }
        string UsersDataRootFilePath { get; set; }
        bool IsDataRootConfigured { get; set; }
        string ProtocolsFolderPath { get; }
        string MeasurementsFolderPath { get; }
        string LayoutsFolderPath { get; }
        string ReportsFolderPath { get; }
        string ResultsFolderPath { get; }
        string XsltFolderPath { get; }
        string TweaksFolderPath { get; }
        string QualityControlFolderPath { get; }
        string CurvesFolderPath { get; }
        string SettingsFolderPath { get; }
        string ScriptsFolderPath { get; }
        string ScriptsLogsFolderPath { get; }
        void InitDataRoot(string rootPath);
        string GetFileFilter(string folderPath);
        IEnumerable<string> GetPageNames();
    }
}
