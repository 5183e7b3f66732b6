/*
 * Recognises a two-row container block in a node worksheet and turns it into a ContainerNode
 * spanning both rows. The first row has Plate in column 0 and an integer index in column 1. The
 * next row has Barcode in column 0 and the plate identifier in column 1.
 */
namespace NormeRex.ImportMethods.Custom.VictorNivoXlsx
{
    internal class ContainerNodeReader : NodeReaderBase
    {
        public ContainerNodeReader(NodeWorksheet nodeWorksheet) : base(nodeWorksheet) { }

        private const string PlateKey = "Plate";
        private const string BarcodeKey = "Barcode";

        public override bool IsMatch(int row)
        {
            string text = GetCellValue(row, 0);
            return IsPlateIndex(text);

        }

        public override bool TryParse(int row, out NodeBase node)
        {
            node = null;
            if (!IsMatch(row))
            {
                return false;
            }

            if (!int.TryParse(GetCellValue(row, 1), out int index))
            {
                return false;
            }

            // The Barcode row must come directly after the Plate row; if it does not, node stays
            // null and false is returned.
            if (!IsPlateId(GetCellValue(row + 1, 0)))
            {
                return false;
            }

            var plateId = GetCellValue(row + 1, 1);
            node = new ContainerNode(NodeWorksheet.GetAddress(row, row + 1), new ContainerData(index, plateId));

            return true;
        }

        private bool IsPlateIndex(string text)
        {
            return IsKey(text, PlateKey);
        }

        private bool IsPlateId(string text)
        {
            return IsKey(text, BarcodeKey);
        }

        private static bool IsKey(string text, string key)
        {
            // Trims surrounding whitespace and ignores case, so " plate " and "PLATE" both match
            // PlateKey.
            return key.Equals(text.Trim(), System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
