using System;

namespace Charting
{
	/// <summary>
	/// The constructor discards its argument, so applying this attribute stores no information.
	/// </summary>
	internal class AssemblyInfoAttribute : Attribute
	{
		#region --- ctor - cctor  ---
		/// <summary>
		/// Initializes a new instance of the <see cref="AssemblyInfoAttribute" /> class.
		/// </summary>
		/// <param name="str">The string.</param>
		public AssemblyInfoAttribute(String str)
		{
		}
		#endregion
	}
}
