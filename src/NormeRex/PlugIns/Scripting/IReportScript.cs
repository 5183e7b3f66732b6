using NormeRex.Data.Xml;
using NormeRex.PlugIns.Scripting;

namespace NormeRex.PlugIns.Scripting
{
    /// <summary>  A script which is executed in the report scripting stage.  </summary>
    public interface IReportScript
    {
        /// <summary>  Executes the specified script.  </summary>
        /// <param name="script">     The script.  </param>
        /// <param name="parameters"> Options for controlling the operation.  </param>
        /// <returns> A ReportScriptExecutionResult.  </returns>
        ReportScriptExecutionResult Execute(ScriptReport script, ReportScriptGeneratorParameters parameters);
    }
}
