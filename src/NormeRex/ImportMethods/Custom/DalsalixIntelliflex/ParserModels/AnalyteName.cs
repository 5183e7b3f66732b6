/*
 * Pairs an analyte index with its name, so that container ids can be looked up by index.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.ParserModels
{
  internal class AnalyteName
  {
    public AnalyteName(int analyteIndex, string name)
    {
      AnalyteIndex = analyteIndex;
      Name = name;
    }

    public int AnalyteIndex { get; }
    public string Name { get; }
  }
}
