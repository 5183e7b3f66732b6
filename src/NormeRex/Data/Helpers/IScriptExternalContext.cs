/*
 * Gives script code the script reports and the folders their files live in.
 */
using NormeRex.Data.Interfaces;
using NormeRex.Data.Xml;
using System.Collections.Generic;

namespace NormeRex.Data.Helpers {
    public interface IScriptExternalContext {
        IEnumerable<ScriptReport> Scripts { get; }
        IScriptFolderData FolderData { get; }
    }
}
