/*
 * External context that lists script reports and gives a local assembly folder path.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IScriptContext : IExternalContext
    {
        IEnumerable<ScriptReport> Scripts { get; }
        string LocalAssemblyFolderPath { get; }
    }
}
