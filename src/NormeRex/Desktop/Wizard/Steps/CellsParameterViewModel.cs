/*
 * Holds one cell parameter: an Id fixed at construction, plus a Value and a Reference that each
 * raise a property-change notification through Set when assigned.
 */
namespace NormeRex.Desktop.Wizard.Steps
{
    using GalaSoft.MvvmLight;

    using NormeRex.Data;

    public class CellsParameterViewModel : ObservableObject
    {
        private readonly string _id;

        private string _value;

        /// <summary>
        /// Import assigns this from its index-to-reference map, or sets it to null when there is no
        /// entry.
        /// </summary>
        private string _reference;

        public CellsParameterViewModel(string id)
        {
            _id = id;
        }

        public string Id => _id;

        public string Value
        {
            get
            {
                return _value;
            }

            set
            {
                Set(ref _value, value);
            }
        }

        public string Reference
        {
            get
            {
                return _reference;
            }

            set
            {
                Set(ref _reference, value);
            }
        }
    }
}
