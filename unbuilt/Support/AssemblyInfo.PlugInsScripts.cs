/*
 * Declares a fixed build date and an attribute that ignores its string argument.
 */
using System;

namespace Support
{
  static class BuildInfo
  {
    public static readonly DateTime BuildDate = new DateTime(2024, 06, 27);
  }

  class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str) { }
  }
}
