/*
 * Casts the untyped binding source and external context to the types a subclass names, and wires
 * WPF bindings from the editor to the bound source. Subclasses override OnBind to call the Init
 * methods and OnSubmit to act when the drop-down closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using NormeRex.PlugIns.PropertyGrid;
using NormeRex.Desktop.Tools.Converters;

namespace NormeRex.Desktop.Editors
{
	public abstract class PanelEditor<TBindingSource, TContext> : PanelEditorBase
		where TBindingSource : class, IBindingSourceBase
		where TContext : class, IExternalContext
	{
		protected PanelEditor()
		{
			DropDownClosed += OnDropDownClosed;
		}

		protected TContext Context { get; set; }
		protected TBindingSource BindingSource { get; private set; }

		private void OnDropDownClosed(object sender, EventArgs e)
		{
			OnSubmit();
		}

		protected virtual void OnSubmit()
		{
		}

		public override void Bind(IBindingSourceBase source)
		{
			// A source of another type leaves BindingSource null, yet OnBind still runs, so
			// overrides must handle null.
			BindingSource = source as TBindingSource;
			OnBind();
		}

		protected virtual void OnBind()
		{
		}

		public override void ClearBinding()
		{
			BindingSource = null;
		}

		public override void SetExternalContext(IExternalContext context)
		{
			base.SetExternalContext(context);

			Context = context as TContext;
		}

		protected void InitValueBinding(DependencyProperty valueProperty)
		{
			var valueBindingSource = BindingSource as IBindingSource;
			if (valueBindingSource == null)
			{
				return;
			}

			// Two-way with a PropertyChanged trigger pushes each change of the editor value to the
			// source at once; exceptions and data errors raised by the source appear as validation
			// errors on this control.
			var valueBinding = new Binding(valueBindingSource.ValuePropertyName)
			{
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				Source = valueBindingSource.Context,
				ValidatesOnExceptions = true,
				ValidatesOnDataErrors = true,
				NotifyOnValidationError = true
			};

			// The flag is true only while SetBinding transfers the source value into the control,
			// so code that checks it can tell that first transfer from an edit.
			_suppressUpdateValue = true;
			BindingOperations.SetBinding(this, valueProperty, valueBinding);
			_suppressUpdateValue = false;
		}

		protected void InitIsReadOnlyBinding()
		{
			if (BindingSource == null)
			{
				return;
			}

			var isReadOnlyBinding = new Binding(BindingSource.IsReadOnlyPropertyName)
			{
				Mode = BindingMode.OneWay,
				Source = BindingSource.Context,
				Converter = new BooleanOppositeConverter()
			};

			BindingOperations.SetBinding(this, IsEnabledProperty, isReadOnlyBinding);
		}
	}
}
