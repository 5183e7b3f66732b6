#region Using Directives

using System;

#endregion

namespace Generated
{
    using System.Windows;

    using JetBrains.Annotations;

    using NormeRex.PlugIns;

    internal static class BuildInfo
    {
        #region Constants

        public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);

        #endregion
    }

    internal class AssemblyInfoAttribute : Attribute
    {
        #region Constructors and Destructors

        public AssemblyInfoAttribute([NotNull] string str) { }

        #endregion
    }
}
