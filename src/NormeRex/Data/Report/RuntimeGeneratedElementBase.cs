/*
 * Base for report table data that holds a list of report elements and an optional error, and can
 * present that error as a red text element on its own sheet.
 */
namespace NormeRex.Data.Report {
    using System.Collections.Generic;
    using Xml;

    public abstract class RuntimeGeneratedElementBase : TableDataBase {
        List<BaseReportElement> _reportElements;
        bool _containsErrors;
        string _errorMessage;

        protected RuntimeGeneratedElementBase() {
        }

        public List<BaseReportElement> ReportElements {
            get { return _reportElements; }
            set { _reportElements = value; }
        }

        public bool ContainsErrors {
            get { return _containsErrors; }
            set { _containsErrors = value; }
        }

        public string ErrorMessage {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        public ReportText ErrorMessageText {
            get {
                // Returns null whenever ContainsErrors is false, even if ErrorMessage is set.
                // Otherwise it builds a new ReportText on every read, taking Id and SheetName from
                // the base data.
                return ContainsErrors ? new ReportText {
                    Id = Id,
                    Colour = "Red",
                    SheetName = SheetName,
                    Text = new[] {GetErrorMessage()},
                    Style = ReportTextStyle.Error,
                    StyleSpecified = true
                } : null;
            }
        }

        /// <summary>
        /// Subclasses can override this to change the wording. By default, Id "T1" with message
        /// "missing" gives "{T1 - missing}".
        /// </summary>
        protected virtual string GetErrorMessage() {
            return "{" + Id + " - " + ErrorMessage + "}";
        }
    }
}
