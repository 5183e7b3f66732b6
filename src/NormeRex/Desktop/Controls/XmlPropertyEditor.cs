/*
 * A WPF control that shows an XML document as editable properties in the PropertyGrid from its
 * template. Setting XmlDocument or BindingsDocument feeds the source binder; when the binder
 * reports a change, RefreshPropertyGrid hands the grid a new source object. Grid edits come back
 * from the binder as PropertyChanged, which updates the error text and schedules a delayed
 * conditional check, and as DocumentUpdated, which is written back into XmlDocument while
 * IgnoreDocumentChanges suppresses a rebuild. Selection requests are queued until the grid reports
 * it is initialized. Dispose and the finalizer unhook all events once.
 */
#region Using

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using NormeRex.Desktop.Controls.CustomProperties;
using NormeRex.Desktop.Controls.Core;
using NormeRex.Desktop.Controls.Helpers;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Editors;
using NormeRex.PlugIns.PropertyGrid;

#endregion

namespace NormeRex.Desktop.Controls
{
    /// <summary>
    /// Both parts are looked up by name in OnApplyTemplate, and the code tolerates either being
    /// absent through null checks.
    /// </summary>
    [TemplatePart(Name = "ErrorTextBlock", Type = typeof(TextBlock))]
    [TemplatePart(Name = "PropertyGrid", Type = typeof(PropertyGrid))]
    public class XmlPropertyEditor : Control, IDisposable
    {
        #region Public dependency properties

        /// <summary>
        /// WPF calls OnXmlDocumentUpdated only when the new string differs from the old one.
        /// </summary>
        public static readonly DependencyProperty XmlDocumentProperty = DependencyProperty.Register(
            nameof(XmlDocument), typeof(string), typeof(XmlPropertyEditor), new PropertyMetadata(null, OnXmlDocumentUpdated));

        public static readonly DependencyProperty BindingsDocumentProperty = DependencyProperty.Register(
            nameof(BindingsDocument), typeof(string), typeof(XmlPropertyEditor), new PropertyMetadata(OnBindingDocumentUpdated));

        /// <summary>
        /// Set from the grid's initialization event, and checked by SelectProperty before it
        /// selects immediately.
        /// </summary>
        public static readonly DependencyProperty IsPropertyEditorControlsInitializedProperty = DependencyProperty.Register(
            nameof(IsPropertyEditorControlsInitialized), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(XmlPropertyEditor));

        public static readonly DependencyProperty ShowTitleProperty = DependencyProperty.Register(
            nameof(ShowTitle), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false, OnIsOpenUpdated));

        public static readonly DependencyProperty ShowSearchProperty = DependencyProperty.Register(
            nameof(ShowSearch), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowButtonPanelProperty = DependencyProperty.Register(
            nameof(ShowButtonPanel), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty ShowIconProperty = DependencyProperty.Register(
            nameof(ShowIcon), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
            nameof(Icon), typeof(ImageSource), typeof(XmlPropertyEditor));

        public static readonly DependencyProperty ExternalContextProperty = DependencyProperty.Register(
            nameof(ExternalContext), typeof(IExternalContext), typeof(XmlPropertyEditor), new PropertyMetadata(null, OnExternalContextChanged));

        /// <summary>
        /// When true, every document change is first pushed to the binder through UpdateSource with
        /// true, even when the change is an echo of the binder's own edit.
        /// </summary>
        public static readonly DependencyProperty ShouldUpdateSourceProperty = DependencyProperty.Register(
            nameof(ShouldUpdateSource), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false));

        public static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            nameof(IsReadOnly), typeof(bool), typeof(XmlPropertyEditor), new PropertyMetadata(false, PropertyChangedCallback));

        #endregion

        #region Ctor

        /// <summary>
        /// Parses the documents and raises the PropertyChanged and DocumentUpdated events this
        /// control handles.
        /// </summary>
        private readonly PropertyEditorSourceBinder _sourceBinder = new PropertyEditorSourceBinder();
        /// <summary>
        /// Its Elapsed event runs ValidateConditionalProperties. OnPropertyChanged restarts it
        /// after each accepted edit.
        /// </summary>
        private readonly DelayOperationEngine _delayedConditionValidator = new DelayOperationEngine(400);
        private PropertyGrid _grid;
        private IEditorCollectionProvider CollectionProvider { get; } = new EditorCollectionProvider();
        private TextBlock _errorTextBlock;
        private bool _isDisposed;

        static XmlPropertyEditor()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(XmlPropertyEditor), new FrameworkPropertyMetadata(typeof(XmlPropertyEditor)));
        }

        public XmlPropertyEditor()
        {
            _sourceBinder.PropertyChanged += OnPropertyChanged;
            _sourceBinder.DocumentUpdated += OnXmlDocumentEdited;
            _delayedConditionValidator.Elapsed += ValidateConditionalProperties;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Set when the "Formatting" item is selected. It lets the next binder-originated document
        /// write pass through HandleDocumentUpdated, and OnXmlDocumentEdited clears it afterwards.
        /// </summary>
        private bool ApplyFormattingChanges { get; set; } = false;

        /// <summary>
        /// True only while OnXmlDocumentEdited writes the binder's own text back into XmlDocument.
        /// </summary>
        private bool IgnoreDocumentChanges { get; set; } = false;

        /// <summary>
        /// Name waiting to be activated once the grid is initialized. It is cleared after each
        /// attempt.
        /// </summary>
        private string QueuedPropertyToActivate { get; set; }
        #endregion

        #region Public properties

        private static void OnXmlDocumentUpdated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            XmlPropertyEditor editor = (XmlPropertyEditor)dependencyObject;
            editor.HandleDocumentUpdated();
        }

        private void HandleDocumentUpdated()
        {
            if (ShouldUpdateSource)
            {
                _sourceBinder.UpdateSource(XmlDocument, true);
            }
            // Skips reparsing the binder's own output, unless a Formatting change must be applied.
            if (!ApplyFormattingChanges && IgnoreDocumentChanges)
            {
                return;
            }
            // Use default source
            bool updated = _sourceBinder.UpdateSource(XmlDocument);
            // UpdateBindings is on the left of the || so it always runs, even when the source
            // already changed.
            if (_sourceBinder.UpdateBindings(BindingsDocument) || updated)
            {
                RefreshPropertyGrid();
            }
        }

        public string XmlDocument
        {
            get => (string)GetValue(XmlDocumentProperty);
            set => SetValue(XmlDocumentProperty, value);
        }

        private static void OnBindingDocumentUpdated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        {
            XmlPropertyEditor editor = (XmlPropertyEditor)dependencyObject;
            // Rebuilds the grid only when the binder reports the bindings changed.
            if (editor._sourceBinder.UpdateBindings((string)args.NewValue))
            {
                editor.RefreshPropertyGrid();
            }
        }

        public string BindingsDocument
        {
            get => (string)GetValue(BindingsDocumentProperty);
            set => SetValue(BindingsDocumentProperty, value);
        }

        public bool IsPropertyEditorControlsInitialized
        {
            get => (bool)GetValue(IsPropertyEditorControlsInitializedProperty);
            set => SetValue(IsPropertyEditorControlsInitializedProperty, value);
        }
        
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        private static void OnIsOpenUpdated(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs args)
        { }

        public bool ShowTitle
        {
            get => (bool)GetValue(ShowTitleProperty);
            set => SetValue(ShowTitleProperty, value);
        }

        public bool ShowSearch
        {
            get => (bool)GetValue(ShowSearchProperty);
            set => SetValue(ShowSearchProperty, value);
        }

        public bool ShowButtonPanel
        {
            get => (bool)GetValue(ShowButtonPanelProperty);
            set => SetValue(ShowButtonPanelProperty, value);
        }

        public bool ShowIcon
        {
            get => (bool)GetValue(ShowIconProperty);
            set => SetValue(ShowIconProperty, value);
        }

        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        private static void OnExternalContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var editor = (XmlPropertyEditor) d;
            editor._sourceBinder.ExternalContext = editor.ExternalContext;
        }

        public IExternalContext ExternalContext
        {
            get => (IExternalContext) GetValue(ExternalContextProperty);
            set => SetValue(ExternalContextProperty, value);
        }

        public bool ShouldUpdateSource
        {
            get => (bool)GetValue(ShouldUpdateSourceProperty);
            set => SetValue(ShouldUpdateSourceProperty, value);
        }

        private static void PropertyChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs args)
        {
            ((XmlPropertyEditor)o)._sourceBinder.IsReadOnly = (bool)args.NewValue;
        }

        public bool IsReadOnly
        {
            get => (bool)GetValue(IsReadOnlyProperty);
            set => SetValue(IsReadOnlyProperty, value);
        }

        #endregion

        /// <summary>
        /// Not reached after Dispose, which suppresses finalization.
        /// </summary>
        ~XmlPropertyEditor()
        {
            DisposeImpl();
        }

        #region Event handlers

        /// <summary>
        /// Invoked from the delay engine's Elapsed event. Dispatcher.Invoke blocks until the grid
        /// is refreshed on the UI thread, and the refresh happens only when the binder reports
        /// changed conditional properties.
        /// </summary>
        private void ValidateConditionalProperties(object state)
        {
            if (_sourceBinder.GetConditionalPropertiesHaveChanges())
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new Action(RefreshPropertyGrid));
            }
        }

        private void OnPropertyChanged(PropertyEditorSourceBinder sender, BoundPropertyBase property)
        {
            // Before the template is applied, nothing happens, and that includes no restart of the
            // validator.
            if (_errorTextBlock == null)
            {
                return;
            }
            if (property.HasError)
            {
                TryInvokeInUIThread(() => _errorTextBlock.Text = property.ErrorMessage);
                return;
            }
            TryInvokeInUIThread(() => _errorTextBlock.Text = "");

            // A temporary display name is switched to user-defined, and this path does not
            // schedule the conditional check.
            if (property.DisplayNameStyle == BindingsCategoryPropertyDisplayNameStyle.TemporaryDisplayname)
            {
                property.DisplayNameStyle = BindingsCategoryPropertyDisplayNameStyle.UserDefinedDisplayname;
            }
            else
            {
                _delayedConditionValidator.Restart();
            }

        }

        private void OnXmlDocumentEdited(PropertyEditorSourceBinder sender, string content)
        {
            // The DependencyProperty setter must run on the UI thread; off it, Dispatcher.Invoke
            // waits for completion.
            TryInvokeInUIThread((Action < string >) (xml =>
            {
                // Setting XmlDocument calls OnXmlDocumentUpdated synchronously, so the flag is
                // already set when HandleDocumentUpdated tests it.
                IgnoreDocumentChanges = true;
                XmlDocument = content;
                IgnoreDocumentChanges = false;
                // Resetting here makes the Formatting pass-through apply to one write only.
                ApplyFormattingChanges = false;
            }), content);
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Unhooks the previous grid so a re-applied template does not leave handlers on it or
            // subscribe twice.
            if (_grid != null)
            {
                _grid.SelectedPropertyItemChanged -= OnSelectedPropertyChanged;
                _grid.PropertyCollectionInitializedChanged -= GridOnInitializedChanged;
            }
            _grid = (PropertyGrid)GetTemplateChild("PropertyGrid");
            if (_grid != null)
            {
                // The custom editors are assigned before the first refresh so the grid can use
                // them when it builds items.
                _grid.CustomEditorCollection = CollectionProvider.GetEditors();
                _grid.SelectedPropertyItemChanged += OnSelectedPropertyChanged;
                _grid.PropertyCollectionInitializedChanged += GridOnInitializedChanged;
                RefreshPropertyGrid();
            }
            
            // Fetched after the refresh. RefreshPropertyGrid checks it for null.
            _errorTextBlock = (TextBlock)GetTemplateChild("ErrorTextBlock");
        }

        private void GridOnInitializedChanged(object sender, bool isInitialized)
        {
            IsPropertyEditorControlsInitialized = isInitialized;
            // Runs any selection queued by SelectProperty before the grid was ready.
            if (isInitialized && _grid.Properties.Any())
            {
                SelectPropertyPrivate();
            }
        }

        private void OnSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (_errorTextBlock == null)
            {
                return;
            }
            if (e.NewValue is IPropertyItem newValue)
            {
                // Arms ApplyFormattingChanges so the next document edit from the binder is
                // reparsed rather than ignored.
                if (newValue.Name == "Formatting")
                {
                    ApplyFormattingChanges = true;
                }
                var property = _sourceBinder.GetProperty(newValue.Name);
                if (property.HasError)
                {
                    _errorTextBlock.Text = property.ErrorMessage;
                    return;
                }
            }

            // Reached when the selection is not a property item or the property has no error.
            _errorTextBlock.Text = "";
        }

        #endregion

        #region Public methods

        private void RefreshPropertyGrid()
        {
            if (_grid == null)
            {
                return;
            }
            // A fresh source object is taken from the binder on every refresh.
            _grid.SelectedObject = _sourceBinder.GetSourceObject();
            _grid.RefreshPropertyGrid();
            if (_errorTextBlock != null)
            {
                _errorTextBlock.Text = "";
            }
        }

        public void SelectProperty(string name)
        {
            // Stored first, so if the grid is not ready, GridOnInitializedChanged performs the
            // selection later.
            QueuedPropertyToActivate = name;
            if (IsPropertyEditorControlsInitialized && _grid.Properties.Any())
            {
                SelectPropertyPrivate();
            }
        }

        private void SelectPropertyPrivate()
        {
            if (string.IsNullOrWhiteSpace(QueuedPropertyToActivate))
            {
                return;
            }
            // Matches the first item with the name across all categories. Only editors
            // implementing IInteractiveEditor are activated.
            var propertyItem = EnumerateProperties().FirstOrDefault(p => p.Name == QueuedPropertyToActivate!);
            if (propertyItem?.PropertyEditor is IInteractiveEditor editor)
            {
                editor.Activate();
            }
            // Cleared even when no item matched, so an unknown name is dropped rather than
            // retried.
            QueuedPropertyToActivate = null;
        }
        #endregion

        private IEnumerable<PropertyItem> EnumerateProperties()
        {
            return _grid.Properties.SelectMany(EnumerateProperties);
        }

        private IEnumerable<PropertyItem> EnumerateProperties(object o)
        {
            // Categories are flattened recursively. Any other kind of entry yields nothing.
            return o switch
            {
                PropertyCategoryViewItemCollection category => category.Properties.SelectMany(EnumerateProperties),
                PropertyItem propertyItem => new[] { propertyItem },
                _ => Array.Empty<PropertyItem>(),
            };
        }


        private void TryInvokeInUIThread(Delegate d, params object[] args)
        {
            // Calls the delegate directly on the UI thread. From other threads it blocks on
            // Dispatcher.Invoke.
            if (Thread.CurrentThread == Dispatcher.Thread)
            {
                d.DynamicInvoke(args);
            }
            else
            {
                Dispatcher.Invoke(d, args);
            }
        }

        public void Dispose()
        {
            DisposeImpl();
            GC.SuppressFinalize(this);
        }

        private void DisposeImpl()
        {
            // Makes a second Dispose or the finalizer a no-op.
            if (_isDisposed)
            {
                return;
            }
            _sourceBinder.PropertyChanged -= OnPropertyChanged;
            _sourceBinder.DocumentUpdated -= OnXmlDocumentEdited;
            if (_delayedConditionValidator != null)
            {
                _delayedConditionValidator.Elapsed -= ValidateConditionalProperties;
                _delayedConditionValidator.Dispose();
            }
            if (_grid != null)
            {
                _grid.SelectedPropertyItemChanged -= OnSelectedPropertyChanged;
                _grid.PropertyCollectionInitializedChanged -= GridOnInitializedChanged;
            }

            _isDisposed = true;
        }

    }
}
