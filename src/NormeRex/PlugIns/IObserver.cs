/*
 * Callback contract through which an observed source passes a changed value of type T.
 */
namespace NormeRex.PlugIns
{
    public interface IObserver<in T>
    {
        void OnChanged(T value);
    }
}
