/*
 * Immutable pairing of a display name with a value, used to list selectable options such as log
 * levels.
 */
namespace LogsPanelInternal
{
  internal class NamedValue<T>
  {
    public NamedValue(string name, T value)
    {
      Name = name;
      Value = value;
    }

    public string Name { get; }

    public T Value { get; }
  }
}
