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
