using System.Collections.Generic;
using System.Windows.Media;

namespace NormeRex.Analysis.Reports
{
	/// <summary>
	/// An object that contains a collection of <see cref="FontFamily"/>.
	/// </summary>
	public interface IFontSource
	{
		#region Properties
		/// <summary>
		/// Gets the collection of valid fonts.
		/// </summary>
		/// <value>The collection of valid fonts.</value>
		ICollection<FontFamily> Fonts { get; }
		#endregion
	}
}
