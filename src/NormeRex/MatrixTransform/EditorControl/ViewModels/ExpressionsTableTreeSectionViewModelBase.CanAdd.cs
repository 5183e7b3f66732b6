namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal abstract partial class ExpressionsTableTreeSectionViewModelBase<TConfiguration>
	{
		/// <summary>
		/// A table is added while the tables may be edited and the section is not read-only.
		/// </summary>
		private bool CanAddElement()
		{
			return IsNodesEditable;
		}
	}
}
