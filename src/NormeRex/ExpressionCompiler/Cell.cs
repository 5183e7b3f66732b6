/*
 * Holds one operand expression together with the operator character that joins it to the next
 * cell; CellsMerger rewrites both in place.
 */
using System;
using System.Linq.Expressions;

namespace NormeRex.ExpressionCompiler
{
    public class Cell
    {
        Expression value;
        char    action;

        internal Cell(Expression value, char action)
        {
            this.Value  = value;
            this.Action = action;
        }

        internal Expression Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        internal char Action
        {
            get { return this.action; }
            set { this.action = value; }
        }
    }
}
