/*
 * Parser delegate: returns success and yields the parsed value through the out parameter.
 */
namespace NormeRex.Security.Data.Helpers
{
    public delegate bool TryFunc<T>(string s, out T value);
}
