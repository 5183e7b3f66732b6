using System.Linq.Expressions;

using GalaSoft.MvvmLight;

using Syncfusion.Windows.Tools.Controls;

namespace ImportWizard
{
    /// <summary>
    /// Manages a <see cref="TabItemExt"/> consisting of a control, <see cref="Content"/>, and a
    /// <see cref="string"/>, <see cref="DisposableViewModel.Name"/>.
    /// </summary>
    /// <typeparam name="TContent">Denotes the content type.</typeparam>
    internal abstract class ControlTabViewModel<TContent> : DisposableViewModel
        where TContent : System.Windows.Controls.Control
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ControlTabViewModel{TContent}"/> class.
        /// </summary>
        /// <param name="name">Denotes the name of <see cref="TabItemExt"/>.</param>
        /// <param name="content">Denotes the content of <see cref="TabItemExt"/>.</param>
        protected ControlTabViewModel(string name, TContent content)
            : base(name)
            => this.Content = content;

        /// <summary>
        /// Gets the content of <see cref="TabItemExt"/>.
        /// </summary>
        public TContent Content { get; private set; }

        /// <summary>
        /// Disposes the object, TContent.
        /// </summary>
        protected override void Cleanup()
        {
            // Clearing the reference lets the bound tab drop its content control; the notification
            // makes the binding show nothing.
            this.Content = null;
            this.RaisePropertyChanged(() => this.Content);
        }

        /// <summary>
        /// Returns the <see cref="TabItemExt"/> wrapping the object, TContent.
        /// </summary>
        /// <returns>The <see cref="TabItemExt"/> wrapping the object, TContent.</returns>
        public TabItemExt CreateTabItem()
        {
            // The tab item uses this view-model as its data context, so the bindings below resolve
            // against Name and Content.
            var item = new TabItemExt() { DataContext = this };
            // Sets the header at once; the binding on the next line keeps it current when Name
            // changes later.
            item.Header = this.Name;
            item.SetBinding(TabItemExt.HeaderProperty, new System.Windows.Data.Binding(nameof(this.Name)));
            // Content is bound rather than assigned, so Cleanup setting it to null empties the
            // tab.
            item.SetBinding(TabItemExt.ContentProperty, new System.Windows.Data.Binding(nameof(this.Content)));
            return item;
        }
    }
}
