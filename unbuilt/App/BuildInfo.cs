/*
 * Declares a marker attribute that discards its string argument, and a fixed build date constant.
 */
using System;

namespace App
{
   internal class AssemblyInfoAttribute : Attribute
   {
      public AssemblyInfoAttribute(string str)
      {
      }
   }

   internal static class BuildInfo
   {
      public static readonly DateTime BuildDate = new DateTime(2024, 6, 27);
   }
}
