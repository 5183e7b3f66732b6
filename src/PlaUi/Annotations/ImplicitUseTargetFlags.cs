using System;

// ReSharper disable once CheckNamespace
namespace PlaUi.Annotations
{
  /// <summary>
  /// Combinable flags for where an implicit-use attribute applies.
  /// </summary>
  [Flags]
public enum ImplicitUseTargetFlags {
  /// <summary>Default value. Same as <see cref="F:JetBrains.Annotations.ImplicitUseTargetFlags.Itself" />.</summary>
  Default = Itself,

  /// <summary>Specifies that default usage attributes was applied on a type or method itself rather then on its members.</summary>
  Itself = 1,
  /// <summary>Specifies that default usage attributes was applied on a type's members.</summary>
  Members = 2,
  /// <summary>
  /// Value 3: applies to the type itself and to its members.
  /// </summary>
  WithMembers = Members | Itself,
}
}
