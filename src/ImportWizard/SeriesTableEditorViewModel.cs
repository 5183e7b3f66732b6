/*
 * Configures a series table editor from transform parameter details: it fills default column
 * titles and tip text, enables pasting, and seeds the right column with a sequence sized to the
 * row count.
 */
using NormeRex.Analysis.Context;
using NormeRex.Data.Assays;
using NormeRex.Desktop.Controls;
using NormeRex.PlugIns;

namespace ImportWizard
{
	internal class SeriesTableEditorViewModel : ParamTableViewModel
	{
		public SeriesTableEditorViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, TransformParameterSection details) : base(dependencyContainer, details)
		{
			// Override the TableEditor defaults only if null or empty
			if(string.IsNullOrEmpty(SeriesEditor.LeftColumnTitle))		SeriesEditor.LeftColumnTitle="Sample";
			if(string.IsNullOrEmpty(SeriesEditor.RightColumnTitle))	SeriesEditor.RightColumnTitle="Factor";
			// If ShowTipBox is unset, the tip box is shown.
			SeriesEditor.IncludeTipTextBlock=ParameterDetails.ShowTipBox??true;
			SeriesEditor.TipTextBlockText=ParameterDetails.TipBoxText??"(e.g. enter 2 for a dilution of 1:2)";
			SeriesEditor.RepeatDefault=ParameterDetails.SeriesRepeatDefault;
			SeriesEditor.IncludePasteButton=true;
			SeriesEditor.NumRows=ParameterDetails.NumRows;
			// NumRows is assigned first because its value sizes the sequence that BuildSequence
			// produces for the right column.
			SeriesEditor.RightColumnData=ParameterDetails.BuildSequence(SeriesEditor.NumRows);
		}
	}
}
