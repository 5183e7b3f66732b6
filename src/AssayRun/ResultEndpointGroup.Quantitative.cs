namespace AssayRun
{
    // What the Quantitative plug-ins (Analysis/QuantitativeBase.cs) read of a group.
    public partial class ResultEndpointGroup
    {
        /// <summary>
        /// The group's value (the mean of its replicates' readings); NaN when it has none.
        /// </summary>
        public double MeanRFU => this.HasEndpoint ? this.Endpoint.Value : double.NaN;
    }
}
