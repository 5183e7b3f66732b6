/*
 * Disposable tab contracts: a header for every tab, plus typed content in the generic variant.
 */
using System;

namespace NormeRex.Desktop.Controls.TabControl
{
    public interface ITabViewModel : IDisposable
    {
        string Header { get; }
    }

    /// <summary>
    /// Because T is covariant (out), an ITabViewModel&lt;Derived&gt; can be used wherever an
    /// ITabViewModel&lt;Base&gt; is expected.
    /// </summary>
    public interface ITabViewModel<out T> : ITabViewModel, IDisposable
    {
        T Content { get; }
    }
}
