namespace NormeRex.Data.Series
{
    public enum LeftColumnType
    {
        Sequence,
        Values,
        // The left column as SeriesEditorExtensions and GroupExpressionPanel set it: a list the name parsed as
        // (Special), the name as entered (Manual), the sample group names (Text); like Values, the editor splits
        // the data into one label a row
        Special,
        Manual,
        Text,
    }

    public enum NumberFormatting
    {
        SigFigures,
        DecimalPlaces,
        General,
    }

    public enum RightColumnType
    {
        String,
        Numeric,
    }

    public enum SeriesOperationType
    {
        Plus,
        Minus,
        Mul,
        Div,
    }

    /// <summary>
    /// Sets of operations offered to the user; see GetAvailableOperations.
    /// </summary>
    public enum SeriesOptions
    {
        Plus,
        PlusMinus,
        MulDiv,
        PlusMinusMulDiv,
    }
}
