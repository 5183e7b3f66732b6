/*
 * Name parameter whose export is just its Reference string, unchanged.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
	public class MatrixNameParameterViewModel : ExportableCellsParameterViewModel<string>
	{
		public MatrixNameParameterViewModel(string id) : base(id)
		{
		}

		public override string Export()
		{
			return this.Reference;
		}
	}
}
