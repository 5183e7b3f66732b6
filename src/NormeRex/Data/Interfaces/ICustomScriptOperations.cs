namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// What a custom script may do to the analysis: calculate it, caption the custom group and
    /// its button, and set the measurements.
    /// </summary>
    public interface ICustomScriptOperations : ICalculateOperation, ICustomGroupOperations, IMeasurementsOperations {
    }
}
