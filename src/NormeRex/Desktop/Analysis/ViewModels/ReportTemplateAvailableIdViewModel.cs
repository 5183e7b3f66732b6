/*
 * Wraps a report item ID for display, storing it inside braces, and maps its group enum to a fixed
 * label that a view can group by.
 */
using System;

namespace NormeRex.Desktop.Analysis.ViewModels
{
    public class ReportTemplateAvailableIdViewModel
    {
        public const string ReferencedIdGroup = "Referenced";
        public const string NotUsedIdGroup = "Not Used";
        public const string UnrecognizedIdGroup = "Unrecognized";

        private readonly IdGroup idGroup;
        private readonly String reportItemId;
        
        public ReportTemplateAvailableIdViewModel(IdGroup idGroup, string reportItemId)
        {
            this.idGroup = idGroup;
            // For example, "Total" is stored as "{Total}", and a null ID becomes "{}".
            this.reportItemId = "{" + reportItemId + "}";
        }

        public string Group
        {
            get
            {
                switch (idGroup)
                {
                    case IdGroup.Referenced:
                        {
                            return ReferencedIdGroup;
                        }

                    case IdGroup.NotUsed:
                        {
                            return NotUsedIdGroup;
                        }

                    // Unrecognized shares a branch with default, so any value outside the enum
                    // also gets the Unrecognized label.
                    case IdGroup.Unrecognized:

                    default:
                        {
                            return UnrecognizedIdGroup;
                        }
                }
            }
        }

        public string ReportItemId => this.reportItemId;

        public enum IdGroup
        {
            Referenced,
            NotUsed,
            Unrecognized,
        }
    }
}
