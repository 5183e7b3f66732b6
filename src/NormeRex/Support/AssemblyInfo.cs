using System;
using System.Windows;

namespace NormeRex.Support
{
internal static class BuildInfo
{
#pragma warning disable S1104 // Fields should not have public accessibility
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Naming", "CA1805:Do not initialize unnecessarily", Justification = "This is how the buildproc works")]
  [System.Diagnostics.CodeAnalysis.SuppressMessage("Design", "GeneratedSourceCodeAnalysis:Do not initialize unnecessarily", Justification = "This is how the buildproc works")]
  public static readonly DateTime BuildDate = new DateTime(2024, 6, 27, 0, 0, 0, 0);
#pragma warning restore S1104 // Fields should not have public accessibility
}

[AttributeUsage(AttributeTargets.Assembly)]
[System.Diagnostics.CodeAnalysis.SuppressMessage("Major Code Smell", "S2094:Classes should not be empty", Justification = "This is how the buildproc works")]
internal class AssemblyInfoAttribute : Attribute
{
  public AssemblyInfoAttribute(string str) { }
}
}
