namespace NormeRex.Data.Xml {
    using System.Collections.Generic;

    /// <summary>
    /// A table of expressions in the protocol (evaluation, validation and advice tables), referred to by its id
    /// from the report item that shows it.
    /// </summary>
    public interface IExpressionTable {
        string Id { get; set; }

        IReadOnlyList<IExpressionTableItem> Expressions { get; }
    }
}
