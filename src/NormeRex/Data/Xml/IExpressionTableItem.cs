namespace NormeRex.Data.Xml {

    /// <summary>
    /// One row of an expression table: an expression evaluated on the matrix it names, with its description.
    /// </summary>
    public interface IExpressionTableItem : IHasMatrixId, IHasExpression {
        string Expression { get; set; }

        string Description { get; set; }
    }
}
