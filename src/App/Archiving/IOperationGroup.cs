/*
 * Contract for a named collection of IOperation items, with Execute and Reset actions whose
 * behaviour each implementer defines.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace App.Archiving
{
	internal interface IOperationGroup
	{
		string Name { get; }

		System.Collections.Generic.IEnumerable<IOperation> Operations { get; }

		void Execute();

		void Reset();

	}
}
