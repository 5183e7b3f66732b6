/*
 * Carries one equation for a report as a MathML string on top of TableDataBase.
 */
namespace NormeRex.Data.Report
{
    public class EquationData : TableDataBase
    {
        private string _mathMLString;

        public EquationData()
        {
        }

        public string MathMLString
        {
            get => _mathMLString;
            set => _mathMLString = value;
        }
    }
}
