/*
 * Common base for column-bound data models: each reads one fixed cell index from every line array
 * it is given.
 */
namespace NormeRex.ImportMethods.Custom.DalsalixIntelliflex.DataModels.Bases
{
  internal abstract class DataModelBase : IDataModel
  {
    protected DataModelBase(string name, int columnZIndex)
    {
      Name = name;
      ColumnZIndex = columnZIndex;
    }

    public abstract void ReadValue(string[] line);

    protected int ColumnZIndex { get; }
    public string Name { get; }
  }
}
