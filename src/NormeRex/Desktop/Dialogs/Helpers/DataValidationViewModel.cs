using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using GalaSoft.MvvmLight;
using NormeRex.Common;

namespace NormeRex.Desktop.Dialogs.Helpers
{
    /// <summary>
    /// Classes that implement this type will have the ability to define data validation rules
    /// that can be configured in a standard way.
    /// </summary>
    public abstract class DataValidationViewModel : ViewModelBase, IDataErrorInfo
    {
        private readonly Dictionary<string, DataErrorInfoBinder> _ruleMap = new Dictionary<string, DataErrorInfoBinder>();

        protected DataValidationViewModel()
        {
            // Any change to a property that has rules marks its binder dirty.
            PropertyChanged += (s, e) =>
                {
                    if (_ruleMap.ContainsKey(e.PropertyName))
                    {
                        _ruleMap[e.PropertyName].SetIsDirty(true);
                    }
                };
        }

        /// <summary>
        /// Gets the validation rules used by this view model.
        /// </summary>
        protected IEnumerable<KeyValuePair<Func<bool>, Func<string>>> ValidationRules
        {
            // Flattens every property's rules into one sequence, in dictionary order.
            get { return _ruleMap.Values
                .SelectMany( r => r.Rules);
            }
        }

        /// <summary>
        /// Gets or sets the full set of validation rules for this viewmodel.
        /// </summary>
        protected Dictionary<string, DataErrorInfoBinder> ValidationRuleMap 
        {
            get { return _ruleMap; }
        }

        /// <summary>
        /// Gets if the current viewmodel has any errors.
        /// </summary>
        public virtual bool HasErrors
        {
            get
            {
                // Every binder is refreshed before the check, so this getter re-runs all rules on
                // each call.
                var validationBinders = _ruleMap.Values.ToList();
                validationBinders.ForEach(r => r.Update());
                return validationBinders.Any(r => r.HasError);

            }
        }

        /// <summary>
        /// Adds a rule mapping the specified expression (which usually represents a property) to the specified
        /// list of validation rules
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="rules"></param>
        protected void AddRule<T>(
            Expression<Func<T>> expression, 
            IList<KeyValuePair<Func<bool>, Func<string>>> rules)
        {
            var propertyName = GetPropertyName(expression);
            // Each property may be registered once; a second AddRule for the same property throws
            // from Dictionary.Add.
            _ruleMap.Add(propertyName, new DataErrorInfoBinder(rules));
        }

        /// <summary>
        /// Adds a rule mapping the specified expression (which usually represents a property) to the specified
        /// list of validation rules
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="expression"></param>
        /// <param name="rules"></param>
        protected void AddRule<T>(
            Expression<Func<T>> expression, 
            IList<Func<string>> rules)
        {
            var propertyName = GetPropertyName(expression);
            // Each message rule becomes a pair whose condition holds when the rule returns null or
            // empty, so an empty message means the rule passes.
            var reformattedRules = rules.Select(rule => 
                new KeyValuePair<Func<bool>, Func<string>>
                (
                    (() => string.IsNullOrEmpty(rule())),
                    rule)
                ).ToList();
            AddRule(expression, reformattedRules);
        }

        /// <summary>
        /// Applies the data binding errors
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public string this[string columnName]
        {
            get
            {
                // Properties without rules report no error (null), which tells WPF binding the
                // value is valid.
                if (_ruleMap.ContainsKey(columnName))
                {
                    // The binder is refreshed before its error is read, so the message matches the
                    // current value.
                    _ruleMap[columnName].Update();
                    return _ruleMap[columnName].Error;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the error associated with this viewmodel as a whole.
        /// </summary>
        public virtual string Error
        {
            get {
                // Uses each binder's last HasError state without refreshing it, so the result can
                // be stale until the indexer or HasErrors has run.
                var ruleMessages = (from r in ValidationRuleMap
                                   where r.Value.HasError
                                   select new KeyValuePair<string, string>(r.Key, r.Value.Error))
                                   .ToDictionary(r => r.Key, r => r.Value);

                // Duplicate messages from different properties appear once, each on its own line.
                return String.Join("\n", ruleMessages.Values.Distinct());
            }
        }
    }
}
