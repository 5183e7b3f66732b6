/*
 * Groups tree nodes under a labelled parent that starts expanded and whose Name shows the label
 * with the child count. Any change to Children raises a Name change, so bound views refresh the
 * count.
 */
namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
    using System.Collections.ObjectModel;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// A view model for collections of matrix nodes.
    /// </summary>
    internal class MatrixNodeCollectionViewModel : ViewModelBase, IMatrixNodeCollection
    {
        /// <summary>
        /// Label shown before the count; null leaves only the count, as " (0)" for an empty group.
        /// </summary>
        private readonly string _name;
        private bool _isSelected;
        private bool _isExpanded = true;

        public MatrixNodeCollectionViewModel(string name = null)
        {
            _name = name;
            Children = new ObservableCollection<ITreeNode>();
            Children.CollectionChanged += ChildrenOnCollectionChanged;
        }

        public string DisplayName
        {
            get
            {
                // Mirrors Name, so the displayed label includes the child count.
                return Name;
            }

            set
            {
                return;
            }
        }

        public string Name
        {
            get
            {
                // For name "Raw" and three children this gives "Raw (3)".
                return $"{_name} ({Children.Count})";
            }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set { Set(ref _isSelected, value); }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set { Set(ref _isExpanded, value); }
        }

        public ObservableCollection<ITreeNode> Children { get; }

        private void ChildrenOnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            RaisePropertyChanged("Name");
        }
    }
}
