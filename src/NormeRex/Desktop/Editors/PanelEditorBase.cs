/*
 * Turns a ComboBox into a host for an editor panel: the item list holds one data container that
 * stays selected, and the drop-down serves as the panel. Two template properties let styles supply
 * the drop-down content and the closed-box look. The external context is tracked so its property
 * changes reach HandleContextPropertyChanged, and the explicit IDialogSessionManager
 * implementation hands out sessions that set SuppressOnDropDownClosed while they live and reopen
 * the drop-down on disposal.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using NormeRex.PlugIns.Logging;
using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Desktop.Tools.Converters;
using Support;

namespace NormeRex.Desktop.Editors
{
	public abstract class PanelEditorBase : ComboBox, IPropertyEditor, IDialogSessionManager, IInteractiveEditor
	{
		protected readonly IDataContainer _container;
		protected IExternalContext _externalContext;
		protected bool _suppressUpdateValue;

		protected PanelEditorBase()
        {
			_container = new EditorDataContainer();

			// A one-item source with index 0 keeps the container selected, so the closed box
			// always has an item to render.
			ItemsSource = new[] { _container };
			SelectedIndex = 0;
        }

		static PanelEditorBase()
		{
			PopupContentTemplateProperty = DependencyProperty.Register("PopupContentTemplate", typeof(DataTemplate),
				typeof(PanelEditorBase), new PropertyMetadata(null));
			SummaryBoxTemplateProperty = DependencyProperty.Register("SummaryBoxTemplate", typeof(DataTemplate),
				typeof(PanelEditorBase), new PropertyMetadata(null));

			// Styles are looked up under PanelEditorBase instead of ComboBox, so a theme style
			// keyed on this type replaces the standard combo box look.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PanelEditorBase), new FrameworkPropertyMetadata(typeof(PanelEditorBase)));
		}

		/// <summary>
		/// Resolved anew on each access, so SetExternalContext must have received a non-null
		/// context before Log is read.
		/// </summary>
		protected ILog Log => _externalContext.Resolve<ILog>();

		public static readonly DependencyProperty PopupContentTemplateProperty;
		public static readonly DependencyProperty SummaryBoxTemplateProperty;

		public abstract void Bind(IBindingSourceBase source);
		public abstract void ClearBinding();

		public DataTemplate PopupContentTemplate
		{
			get
			{
				return (DataTemplate)GetValue(PopupContentTemplateProperty);
			}
			set
			{
				SetValue(PopupContentTemplateProperty, value);
			}
		}

		public DataTemplate SummaryBoxTemplate
		{
			get
			{
				return (DataTemplate)GetValue(SummaryBoxTemplateProperty);
			}
			set
			{
				SetValue(SummaryBoxTemplateProperty, value);
			}
		}

		public virtual void Initialize(string settings)
		{
		}

		public virtual bool ValidateCurrentValue(string propertyName, object value, System.Xml.XmlDocument document, out string errorMessage)
		{
			errorMessage = null;

			return true;
		}

		public virtual void SetExternalContext(IExternalContext context)
		{
			// Detaching the old context first stops a replaced context from forwarding changes and
			// keeps a repeated call with the same context from subscribing twice; null only
			// detaches.
			if (_externalContext != null)
			{
				_externalContext.PropertyChanged -= OnContextPropertyChanged;
			}

			_externalContext = context;
			if (_externalContext != null)
			{
				_externalContext.PropertyChanged += OnContextPropertyChanged;
			}
		}

		private void OnContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			HandleContextPropertyChanged(e.PropertyName);
		}

		protected virtual void HandleContextPropertyChanged(string propertyName)
		{
		}

		protected override void OnDropDownOpened(EventArgs e)
		{
			base.OnDropDownOpened(e);

			InvokeOpeningFocus();
		}

		protected virtual void InvokeOpeningFocus()
		{
		}

		protected bool SuppressOnDropDownClosed { get; private set; }

		public virtual void Activate()
		{
			// Opening the drop-down runs OnDropDownOpened, which then calls InvokeOpeningFocus.
			IsDropDownOpen = true;
		}
		
		IDialogSession IDialogSessionManager.CreateSession()
		{
			return new EditorDialogSession(this);
		}

		private class EditorDialogSession : IDialogSession, IDisposable
		{
			private readonly PanelEditorBase _editorBase;
			public EditorDialogSession(PanelEditorBase editorBase)
			{
				if (editorBase == null) throw new ArgumentNullException(nameof(editorBase));
				_editorBase = editorBase;

				_editorBase.SuppressOnDropDownClosed = true;
			}

			public void Dispose()
			{
				_editorBase.IsDropDownOpen = true;
				_editorBase.SuppressOnDropDownClosed = false;
			}
		}
	}
}
