/*
 * Shows a read-only summary text and an edit button from its template, leaving what the button
 * opens to HandleOpenPopup in subclasses. Text given to SetSummary is stored, so it appears once
 * the template is applied, and the external context is tracked so its property changes reach
 * HandleContextPropertyChanged.
 */
using System.Windows;
using System.Windows.Controls;

using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Desktop.Controls;

namespace NormeRex.Desktop.Editors
{
	public abstract class PopupEditorBase : DiCustomControl, IPropertyEditor
	{
		protected const string BrowseButtonLabel = "Edit...";

		private TextBox _summaryTextBox;
		protected Button OpenPopupButton { get; set; }
		protected IExternalContext Context { get; private set; }
		private string Summary { get; set; }

		protected abstract void HandleOpenPopup();

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			IntializeSummaryTextBox();
			InitializeOpenPopupButton();
		}

		private void IntializeSummaryTextBox()
		{
			// Template parts are optional: without a TextBox named SummaryTextBox the summary is
			// stored but not shown.
			_summaryTextBox = GetTemplateChild("SummaryTextBox") as TextBox;

			if (_summaryTextBox == null)
			{
				return;
			}

			_summaryTextBox.IsReadOnly = true;

			UpdateSummaryText();
		}

		private void InitializeOpenPopupButton()
		{
			// The template can be applied more than once, so the old button's click handler is
			// removed before the new part is looked up.
			if (OpenPopupButton != null)
			{
				OpenPopupButton.Click -= OnOpenPopupButtonClick;
			}

			OpenPopupButton = GetTemplateChild("OpenPopupButton") as Button;
			if (OpenPopupButton != null)
			{
				OpenPopupButton.Content = BrowseButtonLabel;
				OpenPopupButton.Click += OnOpenPopupButtonClick;
			}
		}

		protected void SetSummary(string summary)
		{
			Summary = summary;
			UpdateSummaryText();
		}

		private void UpdateSummaryText()
		{
			if (_summaryTextBox == null)
			{
				return;
			}

			_summaryTextBox.Text = Summary;
		}

		private void OnOpenPopupButtonClick(object sender, RoutedEventArgs e)
		{
			HandleOpenPopup();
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
			// Unsubscribing the old context before storing the new one keeps one handler attached;
			// passing null only detaches.
			if (Context != null)
			{
				Context.PropertyChanged -= OnContextPropertyChanged;
			}

			Context = context;
			if (Context != null)
			{
				Context.PropertyChanged += OnContextPropertyChanged;
			}
		}

		private void OnContextPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			HandleContextPropertyChanged(e.PropertyName);
		}

		protected virtual void HandleContextPropertyChanged(string propertyName)
		{
		}

		public abstract void Bind(IBindingSourceBase source);
		public abstract void ClearBinding();

		static PopupEditorBase()
		{
			// Styles are looked up under PopupEditorBase, so a theme style keyed on this type
			// supplies the template with the named parts.
			FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PopupEditorBase), new FrameworkPropertyMetadata(typeof(PopupEditorBase)));
		}
	}
}
