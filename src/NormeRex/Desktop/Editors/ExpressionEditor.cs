/*
 * Property-grid editor built on ExpressionBox that ties its Expression text and read-only state to
 * properties of a binding source's Context. Bind stores the source and then attaches a two-way
 * Expression binding and a one-way IsReadOnly binding. Both steps do nothing unless the source is
 * an IBindingSource. ClearBinding drops the stored source and removes both bindings. Initialize
 * and SetExternalContext do nothing, and ValidateCurrentValue accepts every value.
 */
using System.Windows.Controls.Primitives;
using System.Xml;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns.PropertyGrid;
using Binding = System.Windows.Data.Binding;
using BindingMode = System.Windows.Data.BindingMode;
using BindingOperations = System.Windows.Data.BindingOperations;
using ExtendedSettings = NormeRex.Desktop.Editors.Properties.Settings;
using UpdateSourceTrigger = System.Windows.Data.UpdateSourceTrigger;

namespace NormeRex.Desktop.Editors
{
	public class ExpressionEditor : ExpressionBox, IPropertyEditor
	{
		private IBindingSource _bindingSource;

		public ExpressionEditor()
		{
		}

		private IBindingSource BindingSource
		{
			get
			{
				return _bindingSource;
			}
			set
			{
				_bindingSource = value;
			}
		}

		public void Initialize(string settings)
		{
		}

		public void SetExternalContext(IExternalContext context)
		{
		}

		public void Bind(IBindingSourceBase source)
		{
			BindingSource = (source as IBindingSource);
			// The setup calls must follow the assignment above because each one checks
			// BindingSource first.
			this.SetupExpressonBinding(source);
			this.SetupReadOnlyBinding(source);
		}

		private void SetupExpressonBinding(IBindingSourceBase objBindingSource)
		{
			if (BindingSource == null)
			{
				return;
			}

			// The path comes from the IBindingSource's ValuePropertyName, while the Source is the
			// base Context. Edits reach the source 300 ms after typing pauses, and any errors are
			// reported through validation.
			var bindingContainer = new Binding(BindingSource.ValuePropertyName)
			{
				Mode = BindingMode.TwoWay,
				Source = objBindingSource.Context,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				ValidatesOnExceptions = true,
				ValidatesOnDataErrors = true,
				NotifyOnValidationError = true,
                Delay = 300
			};

			var bindingExpression = BindingOperations.SetBinding(this, ExpressionProperty, bindingContainer);
		}

        private void SetupReadOnlyBinding(IBindingSourceBase objBindingSource)
        {
            if (BindingSource == null)
            {
                return;
            }

            // One-way, so the read-only state flows only from the context into the box.
            var bindingContainer = new Binding(objBindingSource.IsReadOnlyPropertyName)
            {
                Mode = BindingMode.OneWay,
                Source = objBindingSource.Context,
            };

            var bindingExpression = BindingOperations.SetBinding(this, TextBoxBase.IsReadOnlyProperty, bindingContainer);
        }

		public void ClearBinding()
		{
			BindingSource = null;
			// Both properties are cleared because Bind may have set either one.
			BindingOperations.ClearBinding(this, ExpressionProperty);
            BindingOperations.ClearBinding(this, TextBoxBase.IsReadOnlyProperty);
		}

		public bool ValidateCurrentValue(string propertyName, object value, XmlDocument document, out string errorMessage)
		{
			errorMessage = null;
			return true;
		}
	}
}
