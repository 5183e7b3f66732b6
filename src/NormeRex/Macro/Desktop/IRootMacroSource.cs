namespace NormeRex.Macro.Desktop
{
  /// <summary>
  /// The program's root macro source: the built-in sources and the program's own, as one.
  /// </summary>
  public interface IRootMacroSource : IMacroSource
  {
  }
}
