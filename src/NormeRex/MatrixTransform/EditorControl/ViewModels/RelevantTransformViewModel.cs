/*
 * Pairs a transform class name with its display name, read once from
 * TransformsInformation.DictionaryInfo at construction, so Name never follows later changes.
 */
using GalaSoft.MvvmLight;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.ViewModels
{
	internal class RelevantTransformViewModel : ViewModelBase
	{
		public RelevantTransformViewModel(ClassName className)
		{
			ClassName = className;
			Name = TransformsInformation.DictionaryInfo[className].DisplayName;
		}
		public ClassName ClassName { get; }

		public string Name { get; }
	}
}
