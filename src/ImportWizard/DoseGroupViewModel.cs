using System.Collections.Generic;

using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Data.Helpers;
using NormeRex.Desktop.QualityControl.Wizard.ViewModels;
using NormeRex.Macro;
using NormeRex.PlugIns;

namespace ImportWizard
{
    /// <summary>
    /// Manages the dose group parameters of a transform parameter section, <see cref="TransformParameterSection"/>.
    /// </summary>
    internal class DoseGroupViewModel : ParamTableViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DoseGroupViewModel"/> class.
        /// </summary>
        /// <param name="container">
        /// The inversion-of-control container.
        /// </param>
        /// <param name="section">
        /// Denotes the section for which the dose group parameters will be defined.
        /// </param>
        public DoseGroupViewModel(IDependencyContainer container, TransformParameterSection section)
            : base(container, section)
        {
            // Default titles are applied only when the editor has none, so titles already set are
            // kept.
            if (string.IsNullOrEmpty(this.SeriesEditor.LeftColumnTitle))
            {
                this.SeriesEditor.LeftColumnTitle = "Dose Group";
            }

            if (string.IsNullOrEmpty(this.SeriesEditor.RightColumnTitle))
            {
                this.SeriesEditor.RightColumnTitle = "Dose";
            }

            this.SeriesEditor.IncludePasteButton = true;

            // The row count comes from the parameter details; below one it signals inconsistent
            // sample groups, which EnableFlashing reports.
            this.SeriesEditor.NumRows = this.ParameterDetails.NumRows;
            this.SeriesEditor.HasDoseReplicateOptions = true;
            this.SeriesEditor.AutoResolveSequence = true;
            // The dose sequence is built from the row count just set, so NumRows must be assigned
            // first; the array is assigned as built, not copied.
            this.SeriesEditor.RightColumnData = this.ParameterDetails.BuildSequence(this.SeriesEditor.NumRows);
        }

        /// <inheritdoc />
        protected override bool CustomLeftColumnData => true;

        /// <inheritdoc />
        protected override void EnableFlashing()
        {
            // Zero or negative rows means the layout's groups differ in sample count, so flashing
            // is blocked and an error is shown.
            if (this.SeriesEditor.NumRows < 1)
            {
                this.CanFlash = false;

                this.HasDataErrors = true;
                var sampleName = this.ParameterDetails.GetAssociatedSampleName(this.DataHub.Layout.CurrentLayout);

                this.DataErrorMessage = $"The {sampleName} groups are inconsistent. " +
                                        $"Please update the layout to ensure that all {sampleName} groups " +
                                        "contain the same number of samples.";
            }
            else
            {
                this.CanFlash = true;
                this.HasDataErrors = false;
            }

            // Runs in both branches so the flashing state always follows the latest CanFlash
            // value.
            this.UpdateFlashing();
        }
    }
}
