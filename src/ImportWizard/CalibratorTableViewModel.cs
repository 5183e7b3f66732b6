/*
 * Sets up the inherited series editor for calibrator entry, keeping any column titles already on
 * the editor and filling only blank ones with defaults.
 */
namespace ImportWizard
{
    internal class CalibratorTableViewModel : ParamTableViewModel
    {
        public CalibratorTableViewModel(NormeRex.PlugIns.IDependencyContainer dependencyContainer, TransformParameterSection section)
            : base(dependencyContainer, section)
        {
            if (string.IsNullOrEmpty(SeriesEditor.LeftColumnTitle))
            {
                SeriesEditor.LeftColumnTitle = "Calibrator";
            }

            if (string.IsNullOrEmpty(SeriesEditor.RightColumnTitle))
            {
                SeriesEditor.RightColumnTitle = "Conc.";
            }

            SeriesEditor.IncludePasteButton = true;
            SeriesEditor.NumRows = ParameterDetails.NumRows;
            SeriesEditor.AutoResolveSequence = true;
            // NumRows is assigned first because the sequence is built for that row count, so the
            // right column matches the table height.
            SeriesEditor.RightColumnData = NormeRex.Data.Assays.ParamTableDetailsExtensions.BuildSequence(ParameterDetails, SeriesEditor.NumRows);
        }
    }
}
