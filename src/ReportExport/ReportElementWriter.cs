/*
 * Abstract base for writers that place one report element onto an Aspose.Cells worksheet, holding
 * watermark settings for subclasses.
 */
using Aspose.Cells;
using NormeRex.Data.Xml;

namespace ReportExport
{
    /// <summary>
    /// Base export logic
    /// </summary>
    internal abstract class ReportElementWriter
    {
        private WatermarkSettingsBase _reportProperties;

        #region PUBLIC PROPERTIES

        public WatermarkSettingsBase ReportProperties
        {
            get { return _reportProperties; }
            set { _reportProperties = value; }
        }

        #endregion PUBLIC PROPERTIES

        #region PROTECTED METHODS

        /// <summary>
        /// The chart writer's implementation casts the element to its own type and advances the
        /// shared layout state so later elements are placed after it.
        /// </summary>
        internal abstract void WriteElement (
            Worksheet worksheet,
            SheetLayoutState exportContext,
            BaseReportElement elementInfo);

        #endregion
    }
}
