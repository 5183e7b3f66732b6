namespace NormeRex.Data.Helpers
{
    /// <summary>
    /// The interface provides access methods for <see cref="SampleSpecs"/> members.
    /// </summary>
    public interface ISampleSpecs
    {
        /// <summary>
        /// The identifier of the leading sample type
        /// </summary>
        int TypeId { get; }

        /// <summary>
        /// The sample type identifiers for <see cref="TypeIds"/>
        /// </summary>
        int[] TypeIds { get; }

        /// <summary>
        /// The meaning of the calculation layout rows.
        /// </summary>
        LayoutRowCountMeaning CountMeaning { get; }

        /// <summary>
        /// How the sample type should be applied.
        /// </summary>
        SampleTypeRule Rule { get; }
    }
}
