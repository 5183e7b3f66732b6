/*
 * Carries the presentation-specific export options (the Slides template, the modify password and
 * the shape lock flag) alongside the report elements held by the base class;
 * PresentationOptionsLoader fills it and PresentationExporter reads it.
 */
using NormeRex.Data.Xml;

namespace ReportExport
{
    internal class PresentationOptions : ReportElementHolder
    {
        private string slidesTemplate;
        private string modifyPassword;
        private bool shapeLock;

        public PresentationOptions()
        {
        }

        /// <summary>
        /// Either a file path or an embedded resource name; null or empty means a blank
        /// presentation is used.
        /// </summary>
        internal string SlidesTemplate
        {
            get
            {
                return slidesTemplate;
            }

            set
            {
                slidesTemplate = value;
            }
        }

        internal string ModifyPassword
        {
            get
            {
                return modifyPassword;
            }

            set
            {
                modifyPassword = value;
            }
        }

        public bool ShapeLock
        {
            get
            {
                return shapeLock;
            }

            set
            {
                shapeLock = value;
            }
        }
    }
}
