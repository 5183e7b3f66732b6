/*
 * Base for cells parameters that export a value of type T, with the conversion left to subclasses.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
	public abstract class ExportableCellsParameterViewModel<T> : CellsParameterViewModel
	{
		protected ExportableCellsParameterViewModel(string id)
			: base(id)
		{
		}

		public abstract T Export();
	}
}
