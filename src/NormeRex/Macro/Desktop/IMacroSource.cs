namespace NormeRex.Macro.Desktop
{
  /// <summary>
  /// A macro source of the desktop programs: gives the macros for a <see cref="MacroContext"/>.
  /// </summary>
  public interface IMacroSource : IMacroSource<MacroContext>
  {
  }
}
