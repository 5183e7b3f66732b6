/*
 * Reads the property rows under an operation header. Each row is offered to the measurement-unit,
 * measurement-mode and matrix-name readers, in that order. Scanning stops when the end condition
 * returns true for a row or after the last data row, so the caller decides where the property
 * block ends.
 */
using System;
using System.Collections.Generic;

namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    /// <summary>
    /// Class OperationPropertiesNodeProvider.
    /// </summary>
    /// <seealso cref="NormeRex.ImportMethods.Custom.VictorNivoXlsx.NodeProviderBase" />
    internal class OperationPropertiesNodeProvider : NodeProviderBase
    {
        private EndCondition EndCondition { get; }

        #region Ctors and Dtor
        public OperationPropertiesNodeProvider(NodeWorksheet nodeWorksheet, EndCondition endCondition)
            : base(nodeWorksheet)
        {
            // The end condition is required. OperationPropertiesNodeReader passes its own IsMatch,
            // so the next operation header ends the block.
            EndCondition = endCondition ?? throw new ArgumentNullException(nameof(endCondition));
        }
        #endregion
        #region Overrides of NodeProviderBase

        protected override IEnumerable<INodeReader> GetNodeResolvers()
        {
            yield return new OperationMeasurementUnitNodeReader(NodeWorksheet);
            yield return new MeasurementModePropertyNodeReader(NodeWorksheet);
            yield return new MatrixNamePropertyNodeReader(NodeWorksheet);
        }

        protected override bool ShouldContinue(int row) =>
            !EndCondition.Invoke(row) && base.ShouldContinue(row);
        #endregion
    }
}
