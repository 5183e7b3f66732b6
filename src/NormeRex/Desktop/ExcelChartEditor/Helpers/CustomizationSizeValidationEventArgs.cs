/*
 * Carries a chart width and height as text, plus a validation message for each dimension, from an
 * event subscriber back to the code that raised the event. Every property is a plain get and set
 * over its backing field, and all four start as null.
 */
namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    using System;

    public class CustomizationSizeValidationEventArgs : EventArgs
    {
        private string chartWidth;

        private string chartHeight;

        private string widthValidationMessage;

        private string heightValidationMessage;

        public CustomizationSizeValidationEventArgs()
            : base()
        {
        }

        /// <summary>
        /// Only checked with string.IsNullOrEmpty; null or empty makes the raiser fall back to the
        /// original chart width.
        /// </summary>
        public string ChartWidth
        {
            get
            {
                return this.chartWidth;
            }

            set
            {
                this.chartWidth = value;
            }
        }

        public string ChartHeight
        {
            get
            {
                return this.chartHeight;
            }

            set
            {
                this.chartHeight = value;
            }
        }

        /// <summary>
        /// Any non-empty message marks the width as invalid, so the original width is used whatever
        /// ChartWidth holds.
        /// </summary>
        public string WidthValidationMessage
        {
            get
            {
                return this.widthValidationMessage;
            }

            set
            {
                this.widthValidationMessage = value;
            }
        }

        public string HeightValidationMessage
        {
            get
            {
                return this.heightValidationMessage;
            }

            set
            {
                this.heightValidationMessage = value;
            }
        }
    }
}
