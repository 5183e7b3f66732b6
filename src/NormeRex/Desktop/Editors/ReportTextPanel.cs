/*
 * Hosts a macro editor control inside a panel editor bound to a string value. The constructor
 * places the editor in the container. SetExternalContext configures it with the text-report macro
 * bundle and refreshes the summary. OnBind ties enablement to the source's read-only flag and
 * loads the expression. OnSubmit copies the expression into the summary, then writes it back to
 * the binding source.
 */
using System.Windows;
using System.Windows.Data;
using NormeRex.Desktop.Controls;
using NormeRex.Desktop.Tools.Converters;
using NormeRex.Macro;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Editors
{
	public class ReportTextPanel : PanelEditor<IBindingSource<string>, IExternalContext>
	{
		#region Public Constructors and Destructors

		static ReportTextPanel()
		{
			// Lets the control pick up a theme style keyed by its own type rather than the base
			// panel's.
			DefaultStyleKeyProperty.OverrideMetadata(typeof(ReportTextPanel),
			                                         new FrameworkPropertyMetadata(typeof(ReportTextPanel)));
		}

		public ReportTextPanel()
		{
			editor = new MacrosEditorControl();
			_container.Editor = editor;
		}

		#endregion

		#region Public Methods and Operators

		public override void ClearBinding()
		{
			base.ClearBinding();
			// Removes the IsEnabled binding set in OnBind, so the editor no longer follows the
			// previous source's read-only flag.
			BindingOperations.ClearBinding(editor, IsEnabledProperty);
		}

		public override void SetExternalContext(IExternalContext context)
		{
			base.SetExternalContext(context);
			// Without a context, the editor keeps no configuration or macro bundle.
			if (Context == null) return;

			editor.Configuration = new MacroEditorConfiguration(null, null, BindingSource?.Value, false, true);
			editor.Bundle = Context.Resolve<Macro.Desktop.IRootMacroSource>()
			                       .GetMacros(Macro.Desktop.Utility.KnownMacroContexts.TextReport);

			UpdateContentValue();
		}

		#endregion

		#region Methods

		protected override void InvokeOpeningFocus()
		{
			editor.SetFocusToTextBox();
		}

		protected override void OnBind()
		{
			// The binding reads the read-only property from BindingSource.Context, and the
			// converter inverts it, so a read-only source disables the editor.
			Binding ise = new Binding(BindingSource.IsReadOnlyPropertyName)
				{
					Mode = BindingMode.OneWay,
					Source = BindingSource.Context,
					Converter = new BooleanOppositeConverter()
				};
			BindingOperations.SetBinding(editor, UIElement.IsEnabledProperty, ise);

			editor.Expression = BindingSource?.Value;
		}

		protected override void OnSubmit()
		{
			base.OnSubmit();
			UpdateContentValue();
			SubmitToBindingSource();
		}

		private void SubmitToBindingSource()
		{
			BindingSource.Value = editor.Expression;
		}

		private void UpdateContentValue()
		{
			_container.Summary = editor.Expression;
		}

		#endregion

		#region Fields

		private readonly MacrosEditorControl editor;

		#endregion
	}
}
