/*
 * Marker attribute with no members, allowed on methods and parameters, and inherited.
 */
using System;

// ReSharper disable once CheckNamespace
namespace PlaUi.Annotations
{
  [AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter, Inherited = true)]
  public sealed class RazorSectionAttribute : Attribute {
  }
}
