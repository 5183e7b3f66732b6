/*
 * Groups a list of transform view models under a group name for display. Replacing the whole list
 * raises a change notification, but edits made inside the list and changes to GroupName raise
 * none.
 */
using System.Collections.Generic;
using GalaSoft.MvvmLight;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal class RelevantTransformGroupsViewModel : ViewModelBase
	{
		private List<RelevantTransformViewModel> _relevantTransforms;

		public RelevantTransformGroupsViewModel(List<RelevantTransformViewModel> relevantTransforms, string groupName)
		{
			_relevantTransforms = relevantTransforms;
			GroupName = groupName;
		}

		public List<RelevantTransformViewModel> RelevantTransforms
		{
			get => _relevantTransforms;
			set
			{
				_relevantTransforms = value;
				RaisePropertyChanged(() => RelevantTransforms);
			}
		}

		public string GroupName { get; set; }
	}
}
