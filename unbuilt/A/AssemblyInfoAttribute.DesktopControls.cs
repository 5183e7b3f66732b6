/*
 * Defines an attribute taking one string argument, which the constructor discards.
 */
using System;

namespace A
{
  internal class AssemblyInfoAttribute : Attribute
  {
    public AssemblyInfoAttribute(string str)
    {
    }
  }
}
