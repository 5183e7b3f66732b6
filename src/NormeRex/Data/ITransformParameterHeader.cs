namespace NormeRex.Data
{
    /// <summary>
    /// Represents a transform parameters header
    /// </summary>
    public interface ITransformParameterHeader
    {
        /// <summary>
        /// Gets the GUID or known parameter name.
        /// This is the Transform.Parameters.Parameter.Name.
        /// </summary>
        /// <remarks>
        /// Examples of paramter names are the assay parameters from the protocol, such as WavelengthDual, QcGroup and SampleId
        /// </remarks>
        string Id { get; }

        /// <summary>
        /// Gets the value that signifies the relative position of the transform in Transforms.Transform list
        /// </summary>
        byte? TransNum { get; }
    }
}
