/*
 * Keeps the first non-empty cell seen at ColumnZIndex and ignores every later line, so "", "A",
 * "B" yields "A".
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases
{
  internal abstract class SingleValueDataModelBase : DataModelBase
  {
    protected SingleValueDataModelBase(string name, int columnZIndex) : base(name, columnZIndex)
    {
    }

    public override void ReadValue(string[] line)
    {
      if (!string.IsNullOrEmpty(Value))
        return;

      Value = line[ColumnZIndex];
    }

    public string Value { get; protected set; }
  }
}
