using System;

[assembly: Internal.AssemblyInfo("")]

namespace Internal
{
  internal static class BuildDate
  {
    public static readonly DateTime Date = new DateTime(2024, 6, 27);
  }

  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
