/*
 * Runtime-generated element adding nothing to its base type's behavior.
 */
namespace NormeRex.Data.Report
{
    public class ScriptData : RuntimeGeneratedElementBase
    {
        public ScriptData()
        {
        }
    }
}
