/*
 * Sets up the inherited series editor for sample entry. Default column titles apply only when the
 * parameter details give no NameTitle or DataTitle. Repeat behaviour comes from the details, and
 * the right column is seeded with a sequence for the configured row count.
 */
namespace ImportWizard
{
    internal class SampleTableViewModel : ParamTableViewModel
    {
        public SampleTableViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, TransformParameterSection section)
            : base(dependencyContainer, section)
        {
            if (string.IsNullOrEmpty(ParameterDetails.NameTitle))
            {
                SeriesEditor.LeftColumnTitle = "Sample";
            }

            if (string.IsNullOrEmpty(ParameterDetails.DataTitle))
            {
                SeriesEditor.RightColumnTitle = "Level";
            }

            SeriesEditor.RepeatDefault = ParameterDetails.SeriesRepeatDefault;
            SeriesEditor.IncludePasteButton = true;
            SeriesEditor.NumRows = ParameterDetails.NumRows;
            SeriesEditor.RightColumnData = NormeRex.Data.Assays.ParamTableDetailsExtensions.BuildSequence(ParameterDetails, SeriesEditor.NumRows);
        }
    }
}
