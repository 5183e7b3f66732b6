/*
 * An immutable triple of a table id, a container index and an expression type that compares by
 * value, for use as a composite key in dictionaries or sets. All three parts are set once in the
 * constructor, and Equals, GetHashCode and ToString each use all three in the same order.
 */
using System;
using System.Collections.Generic;
using App.FolderSecurity;

namespace ImportWizard
{
    using System.Diagnostics;

    internal sealed class TableIndexExpression<TTableId, TUContainerIndex, TExpressionType>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TTableId tableId;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TUContainerIndex uContainerIndex;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        private readonly TExpressionType expressionType;

        [global::System.Diagnostics.DebuggerHidden]
        public TableIndexExpression(TTableId tableId, TUContainerIndex uContainerIndex, TExpressionType expressionType)
        {
            this.tableId = tableId;
            this.uContainerIndex = uContainerIndex;
            this.expressionType = expressionType;
        }

        public TTableId TableId { get { return this.tableId; } }
        public TUContainerIndex UContainerIndex { get { return this.uContainerIndex; } }
        public TExpressionType ExpressionType { get { return this.expressionType; } }

        [global::System.Diagnostics.DebuggerHidden]
        public override bool Equals(object value)
        {
            var casted = value as TableIndexExpression<TTableId, TUContainerIndex, TExpressionType>;
            // The same instance is equal immediately, and null or another type fails the as-cast
            // and yields false. Otherwise all three parts must be equal under their default
            // comparers, checked left to right and stopping at the first mismatch.
            return this == casted || (casted != null && global::System.Collections.Generic.EqualityComparer<TTableId>.Default.Equals(this.tableId, casted.tableId) && global::System.Collections.Generic.EqualityComparer<TUContainerIndex>.Default.Equals(this.uContainerIndex, casted.uContainerIndex) && global::System.Collections.Generic.EqualityComparer<TExpressionType>.Default.Equals(this.expressionType, casted.expressionType));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override int GetHashCode()
        {
            // Starting from a fixed seed, each step multiplies the running value by a fixed factor
            // and adds the next part's hash; unchecked lets overflow wrap. Swapping two parts
            // generally changes the hash, so order matters.
            return unchecked(((982898259 * -1521134295 + global::System.Collections.Generic.EqualityComparer<TTableId>.Default.GetHashCode(this.tableId)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<TUContainerIndex>.Default.GetHashCode(this.uContainerIndex)) * -1521134295 + global::System.Collections.Generic.EqualityComparer<TExpressionType>.Default.GetHashCode(this.expressionType));
        }

        [global::System.Diagnostics.DebuggerHidden]
        public override string ToString()
        {
            var values = ObjectArrayFactory.CreateObjectArray(3);
            // Null parts print as empty: table T1, index 0 and a null expression type give "{
            // TableId = T1, UContainerIndex = 0, ExpressionType = }".
            values[0] = this.tableId == null ? default(string) : this.tableId.ToString();
            values[1] = this.uContainerIndex == null ? default(string) : this.uContainerIndex.ToString();
            values[2] = this.expressionType == null ? default(string) : this.expressionType.ToString();
            return string.Format(null, "{{ TableId = {0}, UContainerIndex = {1}, ExpressionType = {2} }}", values);
        }
    }
}
