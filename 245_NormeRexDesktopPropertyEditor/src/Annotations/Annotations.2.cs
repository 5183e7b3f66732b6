using System;

namespace NormeRex.Desktop.PropertyEditor.Annotations
{
	/// <summary>
	/// Indicates the type of parameter-less assertion condition (e.g. &lt;c&gt;string.IsNullOrEmpty&lt;/c&gt;)
	/// </summary>
	public enum AssertionConditionType
	{
		/// <summary>
		/// Marked parameter should evaluate to true
		/// </summary>
		IS_TRUE = 0,

		/// <summary>
		/// Marked parameter should evaluate to false
		/// </summary>
		IS_FALSE = 1,

		/// <summary>
		/// Marked parameter should be null reference
		/// </summary>
		IS_NULL = 2,

		/// <summary>
		/// Marked parameter should be not null reference
		/// </summary>
		IS_NOT_NULL = 3,
	}

	/// <summary>
	/// Indicates how method, constructor invocation or property access
	/// over collection type affects content of the collection
	/// </summary>
	[Flags]
	public enum CollectionAccessType
	{
		/// <summary>Method does not use or modify content of the collection</summary>
		None = 0x0,
		/// <summary>Method only reads content of the collection</summary>
		Read = 0x00000001,
		/// <summary>Method can change content of the collection but does not add new elements</summary>
		ModifyExistingContent = 0x00000002,
		/// <summary>Method can add new elements to the collection</summary>
		UpdatedContent = ModifyExistingContent | 0x00000004,
	}

	/// <summary>
	/// Indicates the usage intent of an expression, such as method invocation, property access, unary operator.
	/// </summary>
	[Flags]
	public enum ImplicitUseKindFlags
	{
		/// <summary>
		/// Default combines Access, Assign and fixed-signature instantiation, giving value 7.
		/// </summary>
		Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
		Access = 0x00000001,
		Assign = 0x00000002,
		InstantiatedWithFixedConstructorSignature = 0x00000004,
		InstantiatedNoFixedConstructorSignature = 0x00000008
	}

	/// <summary>
	/// Indicates the target of usage.
	/// </summary>
	[Flags]
	public enum ImplicitUseTargetFlags
	{
		/// <summary>
		/// Default equals Itself, value 1; WithMembers is 3.
		/// </summary>
		Default = Itself,
		Itself = 1,
		Members = 2,
		WithMembers = Itself | Members
	}
}
