/*
 * Holds fixed display names for the binding file types as string constants. The class is public
 * but every member is internal, so only code in this assembly can read the names.
 */
namespace NormeRex.MatrixTransform.EditorControl.Helpers
{
    public static class BindingFileTypes
    {
        /// <summary>
        /// Each value is a compile-time constant, so code that uses it gets the literal text built
        /// in rather than reading this field at runtime.
        /// </summary>
        internal const string SampleTable = "Sample Table";
        internal const string MatrixTable = "Matrix Table";
        internal const string EvaluationsTable = "Evaluations Table";
        internal const string Histogram = "Histogram";
        internal const string Layout = "Layout";
        internal const string MatrixView = "Matrix View";
        internal const string MeasurementMetaData = "Measurement Meta Data";
        internal const string TransformContent = "Transform Content";
        internal const string ValidationsTable = "Validations Table";
        internal const string Text = "Text";
        internal const string Notes = "Notes";
        internal const string Endpoint = "Endpoint";
        internal const string Kinetics = "Kinetics";
    }
}
