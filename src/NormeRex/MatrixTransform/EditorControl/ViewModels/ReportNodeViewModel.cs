/*
 * Tree node for one report, shown as its Id, with the Title in parentheses when the title is
 * non-empty: Id "R1" and Title "Summary" give "R1 (Summary)". Setting Id or Title also notifies
 * DisplayName, and assignments to DisplayName are ignored.
 */
using GalaSoft.MvvmLight;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	public class ReportNodeViewModel : ViewModelBase, IReportNode
	{
		private string _name;
		private string _id;
		private string _title;
		private bool _isSelected;

		public ReportNodeViewModel(string id, string name = null, string title = null)
		{
			_id = id;
			_name = name;
			Title = title;
		}

		public string DisplayName
		{
			get => !string.IsNullOrEmpty(Title) ? $"{Id} ({Title})" : Id; set { }
		}

		public string Name
		{
			get => _name;
			set => Set(ref _name, value);
		}

		public string Id
		{
			get => _id;
			set
			{
				Set(ref _id, value);
				RaisePropertyChanged(nameof(DisplayName));
			}
		}

		public string Title
		{
			get => _title;
			set
			{
				Set(ref _title, value);
				RaisePropertyChanged(nameof(DisplayName));
			}
		}

		public bool IsSelected
		{
			get => _isSelected;
			set => Set(ref _isSelected, value);
		}
	}
}
