/*
 * Reads product metadata from the entry assembly's attributes and falls back to fixed defaults
 * when the entry assembly or the attribute is missing. Each text property calls GetValue, which
 * gets the attribute from GetAttribute and applies the property's selector only if the attribute
 * was found. Version instead comes from the executing assembly's name.
 */
using System;
using System.Reflection;
using Helpers;

namespace NormeRex
{
    public static class ApplicationInformation
    {
     
        public static string Title
        {
            get
            {
                return GetValue<AssemblyTitleAttribute>(attr => attr.Title, TextHolder.Text);
            }
        }

        public static string CompanyName
        {
            get
            {
                // Removes every "Ltd." from the company text and then trims it, so "X Ltd."
                // becomes "X".
                return GetValue<AssemblyCompanyAttribute>(attr => attr.Company.Replace("Ltd.", string.Empty).Trim(), "NormeRex");
            }
        }

        public static string Copyright
        {
            get
            {
                return GetValue<AssemblyCopyrightAttribute>(attr => attr.Copyright, TextHolder.Text);
            }
        }

        public static string ProductName
        {
            get
            {
                return GetValue<AssemblyProductAttribute>(attr => attr.Product, "NormeRex Desktop");
            }
        }

        public static Version Version
        {
            get
            {
                return Assembly
                    .GetExecutingAssembly()
                    .GetName()
                    .Version;
            }
        }

        private static string GetValue<TAttribute>(Func<TAttribute, string> func, string defaultValue = null) where TAttribute : Attribute
        {
            var attribute = GetAttribute<TAttribute>();
            // If the attribute is missing, this returns defaultValue. That is null when the caller
            // passes no default.
            if (attribute == null)
            {
                return defaultValue;
            }

            return func(attribute);
        }

        private static TAttribute GetAttribute<TAttribute>() where TAttribute : Attribute
        {
            var entryAssembly = Assembly.GetEntryAssembly();
            // GetEntryAssembly can return null, for example when called from unmanaged code. A
            // null here makes GetValue return the default.
            if (entryAssembly == null)
            {
                return null;
            }

            return entryAssembly.GetCustomAttribute<TAttribute>();
        }
    }
}
