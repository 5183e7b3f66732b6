namespace NormeRex.ImportMethods.Custom.Kaleido40
{
	/// <summary>
	/// Describes a matrix address. An address is formed by multiple coordinates,
	/// each representig a different dimension - channel, repeat, window, ...
	/// </summary>
	internal class MatrixAddress
	{
		/// <summary>
		/// Gets the channel coordinate of matrix address.
		/// </summary>
		public int? Channel { get; }

		/// <summary>
		/// Gets the window (i.e. time) coordinate of matrix address.
		/// </summary>
		public int? Window { get; }

		/// <summary>
		/// Gets the repeat coordinate of matrix address.
		/// </summary>
		public int? Repeat { get; }

		/// <summary>
		/// Initializes a new instance of <see cref="MatrixAddress"/> using given
		/// coordinates.
		/// </summary>
		/// <param name="channel">Channel coordinate.</param>
		/// <param name="window">Window (i.e. time) coordinate.</param>
		/// <param name="repeat">Repeat coordinate.</param>
		public MatrixAddress(int? channel, int? window, int? repeat)
		{
			// Null coordinates mean the address applies to all values on that axis.
			Channel = channel;
			Window = window;
			Repeat = repeat;
		}
	}
}
