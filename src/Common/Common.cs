/*
 * Holds a fixed build date and an attribute whose constructor accepts and discards a string.
 */
using System;

namespace Common
{
  internal static class BuildInfo
  {
    public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
  }
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str) { }
  }
}
