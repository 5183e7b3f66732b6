/*
 * Extends TableDataBase with one AnalysisControl reference that callers store and read back
 * unchanged, adding no other state or logic.
 */
using NormeRex.CurveFits;
using NormeRex.Data;
using NormeRex.Data.Xml;
using System.Xml;
using NormeRex.Data.Report;

namespace Charting {
    internal class AnalysisTableData: NormeRex.Data.Report.TableDataBase {
        private NormeRex.Data.Xml.AnalysisControl analysisControl;

        public NormeRex.Data.Xml.AnalysisControl AnalysisControl {
            get {
                return this.analysisControl;}
            set {
                this.analysisControl=value;}
        }
    }
}
