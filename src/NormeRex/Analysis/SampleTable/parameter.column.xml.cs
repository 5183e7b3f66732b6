/*
 * Settings holder for a parameter column. It has a row background strategy and a
 * NumericalFormattingMatrixId string, both set after construction.
 */
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace NormeRex.Analysis.SampleTable
{
    public class ParameterColumn : SampleTableColumnBase
    {
        public ParameterColumn()
        {

        }

        public RowBackgroundStrategy RowBackgroundStrategy { get; set; }

        public string NumericalFormattingMatrixId { get; set; }
    }
}
