using GalaSoft.MvvmLight.CommandWpf;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	/// <summary>
	///  For classes which provide the standard implementations of IExpressionItemBaseViewModel interface
	/// </summary>
	internal interface IExpressionProps
	{
		/// <summary>
		///   Determines whether name of this item can be changed or not
		/// </summary>
		bool IsNameEditable { get; }

		/// <summary>
		///   Determines whether this item is currently in edit mode (i.e. being modified)
		/// </summary>
		bool IsEditable { get; set; }

		/// <summary>
		///   Used as base index when setting ExpressionIndex of this or inner items
		/// </summary>
		int ExpressionTableIndex { get; }

		/// <summary>
		///   A command which removes the item from its parent
		/// </summary>
		RelayCommand RemoveCommand { get; }
	}
}
