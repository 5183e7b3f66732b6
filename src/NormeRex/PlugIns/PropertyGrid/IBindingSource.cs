/*
 * Binding contracts: a context object with the names of its read-only and value properties, and in
 * the generic form a typed Value.
 */
namespace NormeRex.PlugIns.PropertyGrid
{
    public interface IBindingSource : IBindingSourceBase
    {
        string ValuePropertyName { get; }
    }

    public interface IBindingSourceBase
    {
        object Context { get; }
        string IsReadOnlyPropertyName { get; }
    }

    public interface IBindingSource<T> : IBindingSource, IBindingSourceBase
    {
        T Value { get; set; }
    }
}
