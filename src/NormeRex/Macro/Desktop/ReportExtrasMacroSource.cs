using System.Collections.Generic;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
    /// <summary>
    /// A macro source providing macros for report context.
    /// </summary>
    /// <remarks>
    /// The initial purpose of this source is providing macros not mapped to a real object but able to be defined by the PDF (report) templates.
    /// </remarks>
    public class ReportExtrasMacroSource : TypedMacroSourceBase
    {
        #region Constants

        // Name
        private const string NamePageNumber = "PageNumber";
        private const string NamePagesTotal = "PagesTotal";

        // Description
        private const string DescriptionPageNumber = "Page number";
        private const string DescriptionPagesTotal = "Page total";

        #endregion Constants

        public ReportExtrasMacroSource(
            ILog log)
            : base(log)
        {
            // The two values are literal tokens, not numbers; the PDF renderer is expected to
            // replace them with the page number and page count when laying out pages.
            TypesMap[MacroContextTypes.ReportExtras] = GetFixed(CreateChildren());
        }

        private IEnumerable<IMacro> CreateChildren()
        {
            // Changing these token strings breaks page numbering in existing templates, since only
            // the renderer interprets them.
            yield return new FixedMacro(NamePageNumber, DescriptionPageNumber, "#[Page]");
            yield return new FixedMacro(NamePagesTotal, DescriptionPagesTotal, "#[Pages]");
        }
    }
}
