/*
 * Carries a chart customization outcome to event handlers as four values (a success flag, the
 * customization text, a ChartCustomization and a chart type), each set once in the constructor and
 * read back through a get-only property.
 */
namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    using System;

    using NormeRex.Data;
    using NormeRex.Data.Xml;

    /// <summary>
    /// Immutable result of a customization session; all values are fixed at construction.
    /// </summary>
    public class CAEResultEventArgs : EventArgs
    {
        /// <summary>
        /// Backs Result; the class gives true or false no meaning of its own, leaving that to
        /// whoever raises and handles the event.
        /// </summary>
        private readonly bool resultOfCustomization;

        private readonly string customizationText;

        private readonly ChartCustomization chartCustomization;

        private readonly CustomizableChartType chartType;

        /// <summary>
        /// No argument is checked, so CustomizationText and ChartCustomization may be null.
        /// </summary>
        public CAEResultEventArgs(bool result, string customizationText, ChartCustomization chartCustomization, CustomizableChartType chartType)
        {
            // All four fields are readonly, so these assignments are the only writes they ever
            // receive.
            this.resultOfCustomization = result;
            this.customizationText = customizationText;
            this.chartCustomization = chartCustomization;
            this.chartType = chartType;
        }

        public bool Result
        {
            get
            {
                return this.resultOfCustomization;
            }
        }

        public string CustomizationText
        {
            get
            {
                return this.customizationText;
            }
        }

        public ChartCustomization ChartCustomization
        {
            get
            {
                return this.chartCustomization;
            }
        }

        public CustomizableChartType ChartType
        {
            get
            {
                return this.chartType;
            }
        }
    }
}
