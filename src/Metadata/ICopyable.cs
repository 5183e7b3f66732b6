/*
 * Two copy contracts: the typed one inherits the untyped CopyTo(object) and adds an overload
 * taking T.
 */
namespace Metadata
{
    internal interface ICopyable
    {
        void CopyTo(object target);
    }

    internal interface ITypedCopyable<in T> : ICopyable
    {
        void CopyTo(T target);
    }
}
