/*
 * Tree node that groups report nodes under a fixed name and starts expanded with an empty child
 * collection. Selecting, expanding or replacing Children raises a notification only when the value
 * actually changes.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal class ReportNodeCollectionViewModel : ViewModelBase, IReportNodeCollection
	{
		private bool _isSelected;
		private ObservableCollection<ITreeNode>_children;

		public ReportNodeCollectionViewModel(string name = null)
		{
			Name = name;
			_children = new ObservableCollection<ITreeNode>();
		}

		/// <summary>
		/// Always mirrors Name, and any assignment is discarded.
		/// </summary>
		public string DisplayName { get => Name; set{} }
		public string Name { get; }

		public bool IsSelected
		{
			get => _isSelected;
			set=> Set(ref _isSelected, value);
		}
		private bool _isExpanded = true;
		public bool IsExpanded
		{
			get => _isExpanded;
			set => Set(ref _isExpanded, value);
		}
		public ObservableCollection<ITreeNode> Children
		{
			get => _children;
			set => Set(ref _children, value);
		}
	}
}
