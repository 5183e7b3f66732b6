/*
 * Exports an indexed cell parameter as a new TModel that carries the index fixed at construction
 * and the current reference.
 */
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public abstract class CellsIndexedParameterViewModel<TModel> : ExportableCellsParameterViewModel<TModel> where TModel : DataReferenceBase, new()
    {
        private readonly int index;

        protected CellsIndexedParameterViewModel(int index, string id) : base(id)
        {
            this.index = index;
        }

        public int Index
        {
            get { return index; }
        }

        public override TModel Export()
        {
            return new TModel
            {
                Index = Index,
                IndexSpecified = true,
                Reference = Reference
            };
        }
    }
}
