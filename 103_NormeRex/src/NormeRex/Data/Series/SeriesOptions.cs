namespace NormeRex.Data.Series
{
    public enum LeftColumnType
    {
        Sequence,
        Values,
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
