using System;

// ReSharper disable once CheckNamespace
namespace PlaUi.Annotations
{ 
  /// <summary>
  /// Combinable flags describing how a member is implicitly used.
  /// </summary>
  [Flags]
public enum ImplicitUseKindFlags {
  /// <summary>
  /// Default is Access, Assign and InstantiatedWithFixedConstructorSignature, value 7.
  /// </summary>
  Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

  /// <summary>Only entity marked with attribute considered used (for example <see cref="T:System.ComponentModel.EditorBrowsableAttribute" /> with <see cref="F:JetBrains.Annotations.ImplicitUseKindFlags.Access" />).</summary>
  Access = 1,
  /// <summary>Indicates implicit assignment to a member.</summary>
  Assign = 2,

  /// <summary>
  /// Indicates implicit instantiation of a type with fixed constructor signature.
  /// That means any unused constructor parameters won't be reported as such.
  /// </summary>
  InstantiatedWithFixedConstructorSignature = 4,

  /// <summary>Indicates implicit instantiation of a type.</summary>
  InstantiatedNoFixedConstructorSignature = 8,
}
}
