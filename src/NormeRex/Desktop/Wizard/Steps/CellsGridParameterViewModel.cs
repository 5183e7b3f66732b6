/*
 * Grid parameter view model whose export is the current cell reference text, with no index.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
    public class CellsGridParameterViewModel : ExportableCellsParameterViewModel<string>
    {
        public CellsGridParameterViewModel(string id) : base(id)
        {
        }

        public override string Export()
        {
            return Reference;
        }
    }
}
