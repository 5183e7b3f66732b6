/*
 * Holds a cell's raw text together with the optional DataPointReference that it maps to. The text
 * is mutable and defaults to an empty string. The address is fixed at construction and stays null
 * when the one-argument constructor is used.
 */
using NormeRex.Data.Pmc;

namespace NormeRex.Desktop.LayoutGrid.LayoutGridManagement.Models
{
    public class CellValue
    {
        private string value;

        private readonly DataPointReference address;

        public CellValue(string value = "")
        {
            this.Value = value;
        }

        public CellValue(string value, DataPointReference address)
        {
            this.Value = value;
            this.address = address;
        }

        /// <summary>
        /// Value of cell, is as raw
        /// </summary>
        public string Value
        {
            get
            {
                return this.value;
            }
            set
            {
                this.value = value;
            }
        }

        public DataPointReference Address
        {
            get
            {
                return this.address;
            }
        }
    }
}
