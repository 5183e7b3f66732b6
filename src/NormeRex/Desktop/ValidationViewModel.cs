/*
 * Implements IDataErrorInfo by mapping property names to DataErrorInfoBinder instances that are
 * registered through AddRule. Each PropertyChanged notification marks the matching binder dirty.
 * The indexer and HasErrors call Update before they read results, so validation runs again only
 * when a binding asks for it. Error reads the current results without updating them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Common;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Validation;

namespace NormeRex.Desktop
{
	public abstract class ValidationViewModel : ObservableObject, IDataErrorInfo
	{
		private readonly Dictionary<string, DataErrorInfoBinder> _ruleMap = new Dictionary<string, DataErrorInfoBinder>();
		protected ValidationViewModel()
		{
			base.PropertyChanged += new PropertyChangedEventHandler(HandlePropertyChanged);
		}
		protected Dictionary<string, DataErrorInfoBinder> RuleMap
		{
			get
			{
				return _ruleMap;
			}
		}
		/// <summary>
		/// Updates every binder before checking, so the result reflects current values; it returns
		/// true if any binder reports a failure.
		/// </summary>
		public virtual bool HasErrors
		{
			get
			{
				List<DataErrorInfoBinder> binders = RuleMap.Values.ToList();
				binders.ForEach(binder => binder.Update());
				return binders.Any(binder => !binder.ValidationResult.IsSuccess);
			}
		}
		public virtual string Error
		{
			get
			{
				// Reads results without calling Update, so they reflect the last update; a message
				// repeated across several properties appears once, and messages are joined by
				// newlines.
				IEnumerable<KeyValuePair<string, DataErrorInfoBinder>> failedEntries = RuleMap.Where(entry => !entry.Value.ValidationResult.IsSuccess);
				IEnumerable<string> errorMessages = failedEntries.Select(entry => entry.Value.ValidationResult.ErrorMessage.ToString());
				return string.Join("\n", errorMessages.Distinct());
			}
		}
		public string this[string columnName]
		{
			get
			{
				// A property with no registered rules reports no error, which is null.
				if (!RuleMap.ContainsKey(columnName))
				{
					return null;
				}
				RuleMap[columnName].Update();
				return RichTextMessageConverter.ToMessageText(RuleMap[columnName].ValidationResult.ErrorMessage);
			}
		}
		private void HandlePropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			SetIsDirty(e.PropertyName);
		}
		protected void SetIsDirty(string propertyName)
		{
			if (propertyName != null && RuleMap.TryGetValue(propertyName, out var binder))
			{
				binder.SetIsDirty();
			}
		}
		protected void AddRule<T>(System.Linq.Expressions.Expression<Func<T>> propertyName, IList<Func<string>> rules)
		{
			IValidationRule[] validationRules = rules.Select<Func<string>, IValidationRule>(rule => new ValidationRule(rule, rule)).ToArray();
			this.AddRule(propertyName, validationRules);
		}
		protected void AddRule<T>(System.Linq.Expressions.Expression<Func<T>> propertyName, params IValidationRule[] rules)
		{
			string name = GetPropertyName(propertyName);
			// Dictionary.Add throws if this property already has rules, so each property can be
			// registered only once.
			RuleMap.Add(name, new DataErrorInfoBinder(rules));
		}
	}
}
