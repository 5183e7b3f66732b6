/*
 * Shows one view per Context object inside a Grid, building each view once from TemplateSelector
 * and keeping it as a child so that returning to an earlier Context reuses it. A Context change
 * hides every cached view, then shows the one for the new Context, building it first if needed. A
 * TemplateSelector change drops the whole cache and child list before building the view for the
 * current Context again. When the Context is an IConfigSection, its InitializeAsync is awaited
 * before the view is built, and its Refresh runs on the view's first Loaded event.
 */
using ImportWizard;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NormeRex.Desktop.Analysis.Controls
{
    public class CachedGridControl : Grid
    {
        public static readonly DependencyProperty TemplateSelectorProperty;
        public static readonly DependencyProperty ContextProperty;
        /// <summary>
        /// Cached views are keyed by Context through its Equals and GetHashCode. Each value is also
        /// added to Children, so clear must empty both together.
        /// </summary>
        private readonly Dictionary<object, FrameworkElement> m_loadedTemplates = new Dictionary<object, FrameworkElement>();
        private FrameworkElement m_currentFrameworkElement;

        static CachedGridControl()
        {
            TemplateSelectorProperty = DependencyProperty.Register("TemplateSelector", typeof(DataTemplateSelector), typeof(CachedGridControl),
                                                                   new PropertyMetadata(null, OnTemplateSelectorPropertyChanged));
            ContextProperty = DependencyProperty.Register("Context", typeof(object), typeof(CachedGridControl),
                                                          new PropertyMetadata(null, OnContextPropertyChanged));

            DefaultStyleKeyProperty.OverrideMetadata(typeof(CachedGridControl),
                                                     new FrameworkPropertyMetadata(typeof(CachedGridControl)));
        }

        /// <summary>
        /// Clearing first drops the views built by the old selector, so the current Context is
        /// rebuilt with the new one.
        /// </summary>
        private static async void OnTemplateSelectorPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (CachedGridControl)d;

            control.clear();
            await control.updateContentAsync();
        }

        public DataTemplateSelector TemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(TemplateSelectorProperty); }
            set { SetValue(TemplateSelectorProperty, value); }
        }

        /// <summary>
        /// The old view is hidden before the await, so it does not stay on screen while the new
        /// Context initializes. If updateContentAsync returns early (null selector or Context, or
        /// no FrameworkElement from the template), no view is left visible.
        /// </summary>
        private static async void OnContextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = (CachedGridControl)d;

            control.hideCurrent();
            await control.updateContentAsync();
        }

        public object Context
        {
            get { return GetValue(ContextProperty); }
            set { SetValue(ContextProperty, value); }
        }

        private async Task updateContentAsync()
        {
            if (TemplateSelector == null || Context == null)
                return;

            // This snapshot is compared after the await, so a slow InitializeAsync cannot insert a
            // view for a Context that was replaced in the meantime.
            var context = Context;

            if (!m_loadedTemplates.ContainsKey(Context))
            {
                var configSection = Context as IConfigSection;

                if (configSection != null)
                    await configSection.InitializeAsync();

                // The Context may have changed, or its view may have been built by another call,
                // while initialization was awaited.
                if (!Equals(Context, context) || m_loadedTemplates.ContainsKey(context))
                    return;

                var template = TemplateSelector.SelectTemplate(Context, this);
                // A null template, or content that is not a FrameworkElement, caches nothing, so
                // the next call for this Context tries again.
                var templateContent = template?.LoadContent() as FrameworkElement;

                if (templateContent == null)
                    return;

                m_loadedTemplates[Context] = templateContent;
                templateContent.DataContext = Context;

                // The handler removes itself, so Refresh runs only on the first Loaded and not on
                // later reloads.
                RoutedEventHandler onLoaded = null;
                onLoaded = (sender, arg) =>
                {
                    templateContent.Loaded -= onLoaded;
                    configSection?.Refresh();
                };
                templateContent.Loaded += onLoaded;

                Children.Add(templateContent);
            }

            // This runs for a cache hit and for a view built just above. A new child is already
            // Visible, but a cached view was hidden by hideCurrent.
            this.m_currentFrameworkElement = m_loadedTemplates[Context];
            this.m_currentFrameworkElement.Visibility = Visibility.Visible;
        }

        private void hideCurrent()
        {
            // Every cached view is hidden, not only the current one.
            foreach (var gridElement in m_loadedTemplates)
            {
                gridElement.Value.Visibility = Visibility.Hidden;
            }
        }

        private void clear()
        {
            m_loadedTemplates.Clear();
            Children.Clear();
            m_currentFrameworkElement = null;
        }
    }
}
