/*
 * Immutable selectables: a string-valued Selectable and a typed Selectable<T>, each deriving its
 * display name and Id from the value when they are not given. The two differ in how they default
 * and how they compare.
 */
using System;

namespace NormeRex.PlugIns.PropertyGrid
{
    public class Selectable : ISelectableValue
    {
        public Selectable(string value, string displayName = null, string id = null)
        {
            Value = value;
            // A null or empty display name falls back to the value, and a null or empty Id then
            // falls back to the display name, so new Selectable("5") has "5" as value, name and
            // Id.
            DisplayName = string.IsNullOrEmpty(displayName) ? value : displayName;
            Id = string.IsNullOrEmpty(id) ? DisplayName : id;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public string Value { get; }
        /// <summary>
        /// A selectable that is not an ISelectableValue casts to null and compares unequal.
        /// </summary>
        bool IEquatable<ISelectableBase>.Equals(ISelectableBase other) => Equals(other as ISelectableValue);

        /// <summary>
        /// Compares Value and Id only; the display name is ignored.
        /// </summary>
        public bool Equals(ISelectableValue other) =>
            other != null && Value.Equals(other.Value) && Id.Equals(other.Id);
    }

    public class Selectable<T> : ISelectableValue<T>
    {
        public Selectable(T value, string displayName = null, string id = null)
        {
            Value = value;
            // Only null falls back here, so an empty display name is kept; a value of 3 with no
            // name gives "3".
            DisplayName = displayName ?? $"{value}";
            Id = string.IsNullOrEmpty(id) ? DisplayName : id;
        }

        public string Id { get; }
        public string DisplayName { get; }
        public T Value { get; }
        bool IEquatable<ISelectableBase>.Equals(ISelectableBase other) => Equals(other as ISelectableValue<T>);

        public bool Equals(ISelectableValue<T> other)
        {
            // Compares Value and DisplayName rather than Id, unlike the non-generic form.
            return other != null && Value.Equals(other.Value) && DisplayName.Equals(other.DisplayName);
        }
    }
}
