using Unity;

namespace NormeRex.Common.Desktop
{
    /// <summary>
    ///     Interface of a window having IUnityContainer.
    /// </summary>
    public interface IDiWindow
    {
        /// <summary>
        ///     The container contained instance.
        /// </summary>
        IUnityContainer Container { get; }
    }
}
