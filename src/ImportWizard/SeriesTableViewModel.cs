/*
 * Sets up the inherited series editor with reset and paste buttons, SeriesDisabled set, and a
 * fixed 40 rows, seeding the right column with a sequence built from the parameter details.
 */
namespace ImportWizard
{
    internal class SeriesTableViewModel : ParamTableViewModel
    {
        public SeriesTableViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, TransformParameterSection section)
            : base(dependencyContainer, section)
        {
            SeriesEditor.IncludeResetButton = true;
            SeriesEditor.SeriesDisabled = true;
            SeriesEditor.IncludePasteButton = true;
            SeriesEditor.NumRows = 40;
            SeriesEditor.RightColumnData = NormeRex.Data.Assays.ParamTableDetailsExtensions.BuildSequence(ParameterDetails, SeriesEditor.NumRows);
        }
    }
}
