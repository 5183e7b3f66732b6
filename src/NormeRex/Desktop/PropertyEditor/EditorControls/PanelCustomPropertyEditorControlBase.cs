/*
 * Serves as the abstract base for property editors shaped as a drop-down whose closed box shows a
 * single item, a data container built in the constructor. Derived editors may swap the container
 * through SetupDataContainer, fill its Summary and Data, and implement the binding, validation and
 * focus members. Opening the drop-down calls InvokeOpeningFocus after the base handler. Two
 * template properties are exposed for the popup content and the summary box. The container raises
 * PropertyChanged so anything bound to it refreshes.
 */
namespace NormeRex.Desktop.PropertyEditor.EditorControls
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Xml;
    using NormeRex.Desktop.PropertyEditor.Annotations;
    using NormeRex.PlugIns.Interfaces.Desktop;

    public abstract class PanelCustomPropertyEditorControlBase : ComboBox, ICustomPropertyEditorControl
    {
        public static readonly DependencyProperty PopupContentTemplateProperty =
            DependencyProperty.Register(nameof(PopupContentTemplate), typeof(DataTemplate), typeof(PanelCustomPropertyEditorControlBase), new PropertyMetadata(default(DataTemplate)));

        public static readonly DependencyProperty SummaryBoxTemplateProperty =
            DependencyProperty.Register(nameof(SummaryBoxTemplate), typeof(DataTemplate), typeof(PanelCustomPropertyEditorControlBase), new PropertyMetadata(default(DataTemplate)));

        /// <summary>
        /// Created once in the constructor and used as the only item of ItemsSource; derived
        /// classes use it to set the summary and their own extra fields.
        /// </summary>
        protected readonly DataContainerBase _container;

        static PanelCustomPropertyEditorControlBase()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PanelCustomPropertyEditorControlBase), new FrameworkPropertyMetadata(typeof(PanelCustomPropertyEditorControlBase)));
        }

        protected PanelCustomPropertyEditorControlBase()
        {
            // SetupDataContainer is virtual and is called here from the base constructor, so an
            // override runs before the derived constructor's body and must not rely on anything
            // that body sets.
            _container = SetupDataContainer();

            // A one-element array makes the container the only item, and selecting index 0 lets
            // the closed combo box show it through its item template.
            ItemsSource = new[] { _container };
            SelectedIndex = 0;
        }

        public DataTemplate PopupContentTemplate
        {
            get => (DataTemplate)GetValue(PopupContentTemplateProperty);
            set => SetValue(PopupContentTemplateProperty, value);
        }

        public DataTemplate SummaryBoxTemplate
        {
            get => (DataTemplate)GetValue(SummaryBoxTemplateProperty);
            set => SetValue(SummaryBoxTemplateProperty, value);
        }

        protected override void OnDropDownOpened(EventArgs e)
        {
            base.OnDropDownOpened(e);
            // Called after the base handler, which raises DropDownOpened, so derived focus logic
            // runs once the drop-down is marked open.
            InvokeOpeningFocus();
        }

        public abstract void Initialize(string settings);
        public abstract void SetExternalContext(IExternalContext externalContext);

        public abstract void SetupValueBinding(object context, string valuePropertyName, bool isWriteable);
        public abstract void SetupSingleSelectionBinding(object context, string collectionPropertyName, string selectedIndexPropertyName);
        public abstract void ClearValueBinding();

        public abstract bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage);

        public abstract void InvokeOpeningFocus();

        /// <summary>
        /// Overrides return a subtype with extra bindable fields, and derived code casts _container
        /// back to that subtype.
        /// </summary>
        protected virtual DataContainerBase SetupDataContainer() => new DataContainerBase();

        protected class DataContainerBase : INotifyPropertyChanged
        {
            private string _summary;

            public Dictionary<string, object> Data { get; } = new Dictionary<string, object>();

            public string Summary
            {
                get => _summary;
                set
                {
                    // Equal values are skipped so PropertyChanged fires only on a real change.
                    if (_summary == value)
                    {
                        return;
                    }
                    _summary = value;
                    RaisePropertyChanged(nameof(Summary));
                }
            }

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected virtual void RaisePropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
