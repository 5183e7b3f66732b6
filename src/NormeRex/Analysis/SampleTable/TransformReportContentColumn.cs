/*
 * Describes one report column by an id and a name and collects its cell values as strings. The
 * transform number and plate index start at zero and can be set afterwards, and the id can also be
 * replaced after construction.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.SampleTable
{
    /// <summary>
    /// An eagerly-evaluated column in a sample table.
    /// </summary>
    public class TransformReportContentColumn : IReportContent
    {
        private readonly string name;

        private int uTransformNumber;
        private int zPlateIndex;

        private string id;

        /// <summary>
        /// The constructor creates this list empty, and Values returns this same instance, so
        /// callers fill the column by adding to that list directly.
        /// </summary>
        private readonly List<string> cellValues;

        public TransformReportContentColumn(string id, string name)
        {
            this.ID = id;
            this.name = name;

            this.cellValues = new List<string>();
        }

        public int UTransformNumber
        {
            get
            {
                return this.uTransformNumber;
            }

            set
            {
                this.uTransformNumber = value;
            }
        }

        public int ZPlateIndex
        {
            get
            {
                return this.zPlateIndex;
            }

            set
            {
                this.zPlateIndex = value;
            }
        }

        public string ID
        {
            get
            {
                return this.id;
            }

            set
            {
                this.id = value;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public List<string> Values
        {
            get
            {
                return this.cellValues;
            }
        }
    }
}
