/*
 * Holds the shared string keys that name result columns and the sample type entry, so code that
 * reads or writes those columns uses one spelling.
 */
namespace App.Expressions
{
    internal static class ColumnNameConstants
    {
        public const string MatrixNumColumn             = "MatrixNum";
        public const string FieldIdColumn               = "FieldId";
        public const string ContainerNumColumn          = "ContainerNum";
        /// <summary>
        /// This value is lower case while the others are Pascal case, so any case-sensitive
        /// comparison against it must keep that casing.
        /// </summary>
        public const string AllColumn                   = "all";
        public const string GroupNumberColumn           = "GroupNumber";
        public const string TypeNameColumn              = "TypeName";
        public const string PostCommaColumn             = "PostComma";
        public const string GroupFunctionCallColumn     = "GroupFunctionCall";
        public const string ContextualSampleGroupColumn = "ContextualSampleGroup";
    }

    internal static class SampleTypeConstants
    {
        internal const string SampleTypeKey = "SAMPLETYPE";
    }
}
