/*
 * Table data exposing transform configurations through a read-only list interface, plus a sheet
 * text height stored as an integer.
 */
using System.Collections.Generic;

namespace NormeRex.Data.Report
{
    public class TransformConfigurationsData : TableDataBase
    {
        public TransformConfigurationsData()
        {
        }

        public IReadOnlyList< TransformConfigurationData > Configurations { get; set; }

        public int SheetTextHeight { get; set; }
    }
}
