/*
 * Edits a list of sample label rules stored as a serialized string in the Value dependency
 * property, which is two-way bound to an external source. A change to Value arriving from outside
 * is deserialized into _rules and rebuilt into view models for SampleReportLabelEditor. Adding,
 * removing, moving or editing a rule in the editor updates _rules at the same index, serializes it
 * again and writes Value back. During that write _suppressUpdateValue is set, so the round trip
 * does not rebuild the items. Items are built only once Context supplies the sample types.
 */
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.Desktop.Editors;
using NormeRex.MatrixTransform.EditorControl.AnalysisExtensions;
using NormeRex.PlugIns.PropertyGrid;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using GalaSoft.MvvmLight.Threading;
using NormeRex.Data;
using NormeRex.Desktop.Controls;

namespace NormeRex.MatrixTransform.EditorControl.Controls
{
	public class SampleReportLabelPanelEditor : PanelEditor<IBindingSource<string>, ILayoutContext>
	{
		/// <summary>
		/// Element name given to each rule when _rules is serialized into Value.
		/// </summary>
		private const string ElementName = "Rule";
		/// <summary>
		/// Key prefixes in the Initialize settings, for example
		/// "DefaultExpression=x;IncludeTypes=false".
		/// </summary>
		private const string ConditionColumnHeaderKey = "ConditionColumnHeader=";
		private const string DefaultExpressionKey = "DefaultExpression=";
		private const string IncludeTypesKey = "IncludeTypes=";

		private readonly SampleReportLabelEditor _editor;
		/// <summary>
		/// Kept in the same order as _ruleItems; the add, remove, move and property handlers all
		/// depend on matching indexes.
		/// </summary>
		private SampleReportLabelRule[] _rules;
		private readonly ObservableCollection<SampleLabelViewModel> _ruleItems;

		public static readonly DependencyProperty ValueProperty;

		/// <summary>
		/// Passed to every ToModel call. Initialize sets it to true when settings are given, unless
		/// IncludeTypes parses to false.
		/// </summary>
		private bool _includeSampleTypeColumn;

		static SampleReportLabelPanelEditor()
		{
			ValueProperty = DependencyProperty.Register(
				"Value", typeof(string), typeof(SampleReportLabelPanelEditor), new PropertyMetadata(null, OnValueChanged));

			DefaultStyleKeyProperty.OverrideMetadata(typeof(SampleReportLabelPanelEditor), new FrameworkPropertyMetadata(typeof(SampleReportLabelPanelEditor)));
		}

		// ReSharper disable once MemberCanBePrivate.Global
		public SampleReportLabelPanelEditor()
		{
			_editor = new SampleReportLabelEditor();
			_ruleItems = new ObservableCollection<SampleLabelViewModel>();

			_container.Editor = _editor;
			_editor.ItemsSource = _ruleItems;

			_editor.RuleAdded += EditorOnRuleAdded;
			_editor.RuleRemoved += EditorOnRuleRemoved;
			_editor.RuleMoved += EditorOnRuleMoved;
		}

		private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var self = (SampleReportLabelPanelEditor)d;
			// Skips changes written by UpdateValue, because _rules already holds them and
			// rebuilding would replace the view models in the middle of an edit.
			if (self._suppressUpdateValue)
			{
				return;
			}

			// The model is refreshed first because UpdateItems reads _rules.
			self.UpdateModel();
			self.UpdateItems();
		}

		public string Value
		{
			get
			{
				return GetValue(ValueProperty)?.ToString();
			}

			set
			{
				SetValue(ValueProperty, value);
			}
		}

		private void EditorOnRuleAdded(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// Only the first added item is handled.
			var rule = e.NewItems?[0] as SampleLabelViewModel;
			if (rule == null)
			{
				return;
			}

			// Subscribing here lets later edits to this rule reach _rules.
			rule.PropertyChanged += RuleOnPropertyChanged;
			_rules = _rules.Add(rule.ToModel(_includeSampleTypeColumn));
			UpdateValue();
		}

		private void EditorOnRuleRemoved(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			if (_rules == null)
			{
				return;
			}
			var removedItem = e.OldItems?[0] as SampleLabelViewModel;
			if (removedItem == null)
			{
				return;
			}
			removedItem.PropertyChanged -= RuleOnPropertyChanged;
			// Removes the model entry at the same index the editor removed, which relies on the
			// two lists staying in the same order.
			_rules = _rules.RemoveAt(e.OldStartingIndex);

			UpdateValue();
		}

		private void EditorOnRuleMoved(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			// The returned value is discarded and, unlike Add and RemoveAt, _rules is not
			// reassigned here.
			int _ = _rules.Move(e.OldStartingIndex, e.NewStartingIndex);
			UpdateValue();
		}

		private void RuleOnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (_rules == null)
			{
				return;
			}
			var rule = sender as SampleLabelViewModel;
			int index = _ruleItems.IndexOf(rule);
			if (rule == null || index < -1 || index > _rules.Length - 1)
			{
				return;
			}

			// Replaces the model entry at the position of the changed view model.
			_rules[index] = rule.ToModel(_includeSampleTypeColumn);
			// MVVM Light runs UpdateValue directly when already on the UI thread; otherwise it
			// posts it to the dispatcher.
			DispatcherHelper.CheckBeginInvokeOnUI(UpdateValue);
		}

		private void UpdateValue()
		{
			var value = MtaSerializer.SerializeItems(_rules, ElementName);

			// The flag blocks OnValueChanged and HandleContextPropertyChanged during this write.
			// SetCurrentValue leaves the two-way binding in place.
			_suppressUpdateValue = true;
			SetCurrentValue(ValueProperty, value);
			_suppressUpdateValue = false;

			UpdateSummary();
		}

		private void UpdateModel()
		{
			_rules = MtaSerializer.DeserializeItems<SampleReportLabelRule>(Value);
		}
		private void UpdateItems()
		{
			// Without Context there are no sample types, so the items wait for SetExternalContext.
			if (Context == null)
			{
				return;
			}

			// Handlers are detached first, so discarded view models can no longer write into
			// _rules.
			foreach (SampleLabelViewModel rule in _ruleItems)
			{
				rule.PropertyChanged -= RuleOnPropertyChanged;
			}

			_ruleItems.Clear();
			_editor.SampleTypes = Context.SampleTypes;
			UpdateSummary();

			if (_rules == null)
			{
				return;
			}

			foreach (SampleReportLabelRule rule in _rules)
			{
				var item = new SampleLabelViewModel(
					rule.Condition, rule.Label, rule.Types, (int)rule.Symbol,
					rule.HighlightTableRow && rule.HighlightTableRowSpecified, rule.BackColour,
					rule.ForeColour, Context.SampleTypes,
					_editor.IncludeSampleTypes && _editor.IsExpanded, _editor.IsExpanded);
				item.PropertyChanged += RuleOnPropertyChanged;
				_ruleItems.Add(item);
			}
		}

		private void UpdateSummary()
		{
			// For example, labels "A" and "B" give "A, B"; a null or empty list gives "(None)".
			_container.Summary = _rules?.Length > 0 ? string.Join(", ", _rules.Select(item => ExpressionHelper.TranslateFromInvariantToCurrent(item.Label))) : "(None)";
		}

		public override void Initialize(string settings)
		{
			// Blank settings keep the defaults, including _includeSampleTypeColumn false.
			if (string.IsNullOrWhiteSpace(settings))
			{
				return;
			}

			string[] keys = settings.Split(';');
			var conditionColumnHeaderKey = keys.FirstOrDefault(x => x.StartsWith(ConditionColumnHeaderKey));
			if (!string.IsNullOrWhiteSpace(conditionColumnHeaderKey))
			{
				_editor.ConditionColumnHeader = conditionColumnHeaderKey.Substring(ConditionColumnHeaderKey.Length);
			}
			var defaultExpressionKey = keys.FirstOrDefault(x => x.StartsWith(DefaultExpressionKey));
			if (!string.IsNullOrWhiteSpace(defaultExpressionKey))
			{
				_editor.DefaultExpression = defaultExpressionKey.Substring(DefaultExpressionKey.Length);
			}
			// Defaults to true once settings exist. A value that does not parse, such as
			// "IncludeTypes=maybe", keeps true.
			_includeSampleTypeColumn = _editor.IncludeSampleTypes = true;
			var includeTypes = keys.FirstOrDefault(x => x.StartsWith(IncludeTypesKey));
			if (!string.IsNullOrWhiteSpace(includeTypes))
			{
				bool includeTypesValue;
				if (bool.TryParse(includeTypes.Substring(IncludeTypesKey.Length), out includeTypesValue))
				{
					_includeSampleTypeColumn = _editor.IncludeSampleTypes = includeTypesValue;
				}
			}
		}

		public override void SetExternalContext(IExternalContext context)
		{
			base.SetExternalContext(context);

			UpdateItems();
		}

		protected override void HandleContextPropertyChanged(string propertyName)
		{
			if (_suppressUpdateValue)
			{
				return;
			}

			// A new set of sample types requires rebuilding the view models.
			if (propertyName == nameof(Context.SampleTypes))
			{
				UpdateItems();
			}
		}

		#region Data Binding

		protected override void OnBind()
		{
			InitValueBinding();
			InitIsReadOnlyBinding();
		}

		private void InitIsReadOnlyBinding()
		{
			if (BindingSource == null)
			{
				return;
			}

			// Read-only on the source is inverted into CanEdit on the editor.
			var binding = new System.Windows.Data.Binding(BindingSource.IsReadOnlyPropertyName)
			{
				Mode = BindingMode.OneWay,
				Source = BindingSource.Context,
				Converter = new Desktop.Tools.Converters.BooleanOppositeConverter()
			};
			BindingOperations.SetBinding(_editor, SampleReportLabelEditor.CanEditProperty, binding);
		}

		private void InitValueBinding()
		{
			if (BindingSource == null)
			{
				return;
			}
			// With PropertyChanged as the trigger, every UpdateValue pushes the new string to the
			// source at once.
			var binding = new System.Windows.Data.Binding(BindingSource.ValuePropertyName)
			{
				Mode = BindingMode.TwoWay,
				UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged,
				Source = BindingSource.Context,
				ValidatesOnExceptions = true,
				ValidatesOnDataErrors = true,
				NotifyOnValidationError = true
			};
			BindingOperations.SetBinding(this, ValueProperty, binding);
		}

		public override void ClearBinding()
		{
			base.ClearBinding();

			// Clearing the binding can reset Value, so the flag stops that reset from rebuilding
			// the model and items.
			_suppressUpdateValue = true;
			BindingOperations.ClearBinding(this, ValueProperty);
			BindingOperations.ClearBinding(_editor, SampleReportLabelEditor.CanEditProperty);
			_suppressUpdateValue = false;
		}

		#endregion
	}
}
