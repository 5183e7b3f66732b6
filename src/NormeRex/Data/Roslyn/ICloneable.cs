namespace NormeRex.Data.Roslyn
{
	/// <summary>
	/// A convenience interface in support of intellisense in Matrix that avoids
	/// having to use reflection to call clone methods because intellisense cannot
	/// provide code completion.
	/// </summary>
	public interface ICloneable<T> where T : class
	{
		/// <summary>
		/// Makes a deep copy of a calculation log (single well that has been manipulated with).
		/// </summary>
		/// <returns>A copy of this log.</returns>
		T Clone();
	}
}
