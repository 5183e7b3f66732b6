/*
 * Event argument classes that carry data between the chart editor components. Most of them take
 * all their values in the constructor and expose them read-only. MessageBoxResultEventArgs and
 * ReportXmlTextEventArgs also have settable properties, so a handler can fill in a value after the
 * arguments are created.
 */
using System;

namespace NormeRex.Desktop.ExcelChartEditor.Helpers
{
    /// <summary>
    /// Carries the id, text and type of a chart, all fixed when the arguments are constructed.
    /// </summary>
    public class ChartUpdatedEventArgs : EventArgs
    {
        private readonly string _chartId;
        private readonly string _chartText;
        private readonly Data.CustomizableChartType _chartType;

        public ChartUpdatedEventArgs(string chartId, string chartText, Data.CustomizableChartType chartType)
            :
            base()
        {
            _chartId = chartId;
            _chartText = chartText;
            _chartType = chartType;
        }

        public string ChartId
        {
            get { return _chartId; }
        }

        public string ChartText
        {
            get { return _chartText; }
        }

        public Data.CustomizableChartType ChartType
        {
            get { return _chartType; }
        }
    }

    public class MessageBoxResultEventArgs : EventArgs
    {
        private readonly string _validationErrorMessage;
        /// <summary>
        /// Not set by the constructor, so it starts as MessageBoxResult.None (value 0) until a
        /// handler assigns a result.
        /// </summary>
        private System.Windows.MessageBoxResult _result;
        /// <summary>
        /// Read-only, so the choice of offering a cancel option is made when the arguments are
        /// created.
        /// </summary>
        private readonly bool _showCancelButton;

        public MessageBoxResultEventArgs(bool showCancelButton, string validationErrorMessage)
            :
            base()
        {
            _showCancelButton = showCancelButton;
            _validationErrorMessage = validationErrorMessage;
        }

        public string ValidationErrorMessage
        {
            get
            {
                return _validationErrorMessage;
            }
        }

        public System.Windows.MessageBoxResult Result
        {
            get
            {
                return _result;
            }
            set
            {
                _result = value;
            }
        }

        public bool ShowCancelButton
        {
            get
            {
                return _showCancelButton;
            }
        }
    }

    /// <summary>
    /// Wraps a single error message, fixed at construction.
    /// </summary>
    public class ReportChartManagerErrorEventArgs : EventArgs
    {
        private readonly string _errorMessage;

        public ReportChartManagerErrorEventArgs(string errorMessage)
            :
            base()
        {
            _errorMessage = errorMessage;
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
    }

    public class ReportXmlTextEventArgs : EventArgs
    {
        /// <summary>
        /// Null until a handler assigns ReportXmlText, because the constructor takes no arguments.
        /// </summary>
        private string _text;

        public ReportXmlTextEventArgs()
               :
               base()
        {
        }

        public string ReportXmlText
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
            }
        }
    }
}
