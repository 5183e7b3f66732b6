/*
 * Bundles a cell's value with an optional style. When the style is omitted it is null, so code
 * reading Style must allow for its absence.
 */
namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class CellData
    {
        private readonly CellValue value;

        private readonly CellStyle style;

        public CellData(CellValue value, CellStyle style = null)
        {
            this.value = value;
            this.style = style;
        }

        public CellValue Value
        {
            get
            {
                return this.value;
            }
        }

        public CellStyle Style
        {
            get
            {
                return this.style;
            }
        }
    }
}
