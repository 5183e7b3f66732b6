namespace AssayRun
{
    // An empty cell of a results table, as the fit plug-ins (ParallelLine, AntibodyTiters) write for a
    // parameter of a fit that failed.
    public partial class ResultEndpointGroup
    {
        /// <summary>
        /// A group reported as an empty text (no value, no replicates).
        /// </summary>
        public static ResultEndpointGroup CreateEmptyResult()
        {
            return new ResultEndpointGroup(string.Empty);
        }
    }
}
