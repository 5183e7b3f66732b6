namespace AssayRun
{
    // A result flagged with the reason given, as KineticReduction makes it for a crossing point not found.
    public partial class ResultEndpoint
    {
        /// <summary>
        /// A flagged result (no value) reported as the reason given.
        /// </summary>
        public static ResultEndpoint CreateFlagged(string reason)
        {
            return new ResultEndpoint(reason);
        }
    }
}
