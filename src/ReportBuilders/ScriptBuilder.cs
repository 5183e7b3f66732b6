/*
 * Builds the report elements for script data by handing the data straight to the inherited
 * GetReportElements.
 */
using System.Collections.Generic;
using NormeRex.Data.Report;
using NormeRex.Data.Xml;

namespace ReportBuilders
{
    internal class ScriptBuilder : ReportElementConverter<ScriptData>
    {
        #region Methods (1)

        // Protected Methods (1) 

        protected override IEnumerable<BaseReportElement> BuildElements(ScriptData data)
        {
            return GetReportElements(data);
        }

        #endregion Methods
    }
}
