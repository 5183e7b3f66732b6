/*
 * Contract, hidden from COM, for an importer that checks whether a file suits an import script and
 * loads its readings into a COM readings collection.
 */
using System.Collections.Generic;
using MCREADINGSLib;
using System.Runtime.InteropServices;

namespace MisNet {
    [ComVisible(false)]
    public interface IMisNetBridge {
        // Return: Success or failure
        bool Import(IReadings readings, string toImportFilePath, string importScriptText, out string[] definedMatrixNames);
        bool IsCompatible(string toImportFilePath, string importScriptText, out ImportInfo importInfo);

        List<AdditionalParam> AdditionalParams { get;}

    }   
}
