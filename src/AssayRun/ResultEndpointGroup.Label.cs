namespace AssayRun
{
    // A group reported as a text, as the fit plug-ins (PercentageGrowthInhibition, AntibodyTiters, ParallelLine)
    // make it for a fit that failed.
    public partial class ResultEndpointGroup
    {
        /// <summary>
        /// A group reported as the text given (no value, no replicates), written in the colour given if any.
        /// </summary>
        public static ResultEndpointGroup CreateLabel(string label, string colour = null)
        {
            var group = new ResultEndpointGroup(label);
            group.Endpoint.Colour = colour;
            return group;
        }
    }
}
