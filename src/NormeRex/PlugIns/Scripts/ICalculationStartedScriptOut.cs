namespace NormeRex.PlugIns.Scripts
{
    /// <summary>
    /// Interface that represents the Calculation Started event script output.
    /// </summary>
    public interface ICalculationStartedScriptOut: IScriptErrorReporting
    {
    }
}
