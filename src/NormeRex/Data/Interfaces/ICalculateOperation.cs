namespace NormeRex.Data.Interfaces {
    /// <summary>
    /// Callers must keep to the remark below, calling once and only on the UI thread.
    /// </summary>
    public interface ICalculateOperation {
        /// <summary>
        /// Performs the required calculations
        /// </summary>
        /// <remarks>
        /// This method should be run on the UI thread and should only be called once
        /// </remarks>
        void Calculate();
    }
}
