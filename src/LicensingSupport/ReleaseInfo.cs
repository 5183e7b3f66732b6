/*
 * A string-argument attribute that stores nothing, and the product release date used by the
 * licensing configuration.
 */
namespace LicensingSupport
{
  using System;

  class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute (string str)
    {
    }
  }
  static class ReleaseInfo
  {
    public static readonly DateTime ReleaseDate = new DateTime (2024, 6, 27);
  }
}
