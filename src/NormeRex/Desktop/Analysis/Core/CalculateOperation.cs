/*
 * Wraps a caller-supplied delegate as an ICalculateOperation, so Calculate just runs it; a null
 * delegate is rejected at construction.
 */
using NormeRex.PlugIns.Interfaces;
using System;

namespace NormeRex.Desktop.Analysis.Core
{
	public class CalculateOperation : ICalculateOperation
	{
		private readonly Action _calculateAction;

		public CalculateOperation(Action calculateAction)
		{
			_calculateAction = calculateAction ?? throw new ArgumentNullException(nameof(calculateAction));
		}

		public void Calculate() => _calculateAction();
	}
}
