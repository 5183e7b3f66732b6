/*
 * Resolves a dotted property path against the external context by reflection and returns the final
 * value as text. Evaluate returns an empty string for null or empty input and for any failure,
 * which it logs. GetPropertyValue takes off the first segment, reads it case-insensitively from
 * the public instance properties, and recurses into the rest.
 */
using System;
using System.Linq;
using System.Reflection;
using NormeRex.Common;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.Desktop.Controls
{
    internal class ContextPropertyResolverFunction : ICustomFunction
    {
        private readonly char NestedPropertySeparator = '.';

        public ContextPropertyResolverFunction(IExternalContext context)
        {
            Context = context ?? throw new ArgumentNullException(nameof(context));
        }

        private IExternalContext Context { get; }

        public string Evaluate(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return string.Empty;
            }

            try
            {
                return EvaluateUnsafe(propertyName);
            }
            catch (Exception ex)
            {
                Logger.Error("Failed to evaluate context property condition.", ex);
            }

            return string.Empty;
        }

        private string EvaluateUnsafe(string propertyName) => GetPropertyValue(Context, propertyName).ToString();

        /// <summary>
        /// Only the first separator splits, so "a.b.c" reads "a" and then resolves "b.c" on that
        /// value. A missing property yields null, and the next lookup or the final ToString then
        /// throws on it, so Evaluate logs the error and returns an empty string.
        /// </summary>
        private object GetPropertyValue(object source, string propertyName)
        {
            if (IsPropertyNested(propertyName))
            {
                var propertyNameSplit = propertyName.Split(new[] { NestedPropertySeparator }, 2);
                var initialProperty = propertyNameSplit[0];
                var remainingProperty = propertyNameSplit[1];
                var initialResult = GetPropertyValue(source, initialProperty);
                return GetPropertyValue(initialResult, remainingProperty);
            }

            var property = source.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase);
            return property != null ? property.GetValue(source, null) : null;
        }

        private bool IsPropertyNested(string propertyName) => propertyName.Contains(NestedPropertySeparator);
    }
}
