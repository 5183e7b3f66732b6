namespace NormeRex.Common.Desktop
{
	using System;

	/// <summary>
	/// Helper methods for reflection.
	/// </summary>
	public static class ReflectionHelper
	{
		/// <summary>
		/// Gets the property value from object.
		/// </summary>
		/// <param name="context">The object.</param>
		/// <param name="propertyName">The name of the property.</param>
		/// <returns>The value of the property if found; else null</returns>
		/// <typeparam name="T">Type of returned value.</typeparam>
		public static T GetPropertyValue<T>(this object context, string propertyName)
		{
			// The null check runs first, so the null branch of the later conditional never
			// executes.
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// Because of the ?. operator, an unknown property name yields null here instead of
			// throwing, so the caller gets default(T).
			object value = context == null ? null : context.GetType().GetProperty(propertyName)?.GetValue(context, null);

			// Returning default method
			return value is T ? (T)value : default(T);
		}

		/// <summary>
		/// Sets the property value to object.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="propertyName">The property name.</param>
		/// <param name="value">The value.</param>
		public static void SetPropertyValue(this object context, string propertyName, object value)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// A name that matches no public instance property is ignored silently. A value of the
			// wrong type is not checked here and reaches SetValue as it is.
			var property = context == null ? null : context.GetType().GetProperty(propertyName);
			if (property == null)
			{
				return;
			}

			property.SetValue(context, value);
		}
	}
}
