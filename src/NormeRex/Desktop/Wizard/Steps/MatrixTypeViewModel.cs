/*
 * Pairs a matrix type with a label fixed at construction. Field reads "Field Data", and any other
 * value uses its enum name plus " Measurements". For example, a member named X gives "X
 * Measurements".
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.Xml;

namespace NormeRex.Desktop.Wizard.Steps
{
    public class MatrixTypeViewModel : ObservableObject
    {
        private readonly MatrixType type;

        private readonly string displayName;

        public MatrixTypeViewModel(MatrixType type)
        {
            this.type = type;
            displayName = GetDisplayName(type);
        }

        public MatrixType Type
        {
            get { return type; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        private static string GetDisplayName(MatrixType type)
        {
            return type == MatrixType.Field ? "Field Data" : string.Format("{0} Measurements", type);
        }
    }
}
