/*
 * Supplies the two macro contexts the quality-control code passes to a macro source. One covers
 * path variables only. The other ORs together the directory, style, inherited style and global
 * variable groups. Both accept the TriOrCurly macro style.
 */
namespace NormeRex.Desktop.QualityControl
{
    using global::NormeRex.Macro;
    using global::NormeRex.Macro.Desktop;

    public static class KnownMacroContexts
    {
        public static MacroContext GetPathMacroContext()
        {
            return new MacroContext(global::NormeRex.Macro.Desktop.MacroContextTypes.PathTypes, KnownMacroStyles.TriOrCurly);
        }

        public static MacroContext GetCommonMacroContext()
        {
            return new MacroContext
            (
                MacroContextTypes.AllDirectories |
                MacroContextTypes.StyleContextOptions |
                MacroContextTypes.StyleVariables |
                MacroContextTypes.InheritedStyleVariables |
                MacroContextTypes.GlobalVariables,
                KnownMacroStyles.TriOrCurly
            );
        }
    }
}
