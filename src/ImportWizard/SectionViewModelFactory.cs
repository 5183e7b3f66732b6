/*
 * Maps a configuration section to the view model that edits it by testing the section's runtime
 * type against a fixed sequence of section kinds. The injected dependency container is handed to
 * each view model it creates. Parameter table sections are split further by their declared data
 * type. Null is returned when nothing matches.
 */
using NormeRex.Data.Xml;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.PlugIns;

namespace ImportWizard
{
	/// <summary>
	/// Creates the view model that edits a given configuration section.
	/// </summary>
	internal class SectionViewModelFactory
	{
		private readonly IDependencyContainer _container;

		/// <summary>
		/// Initializes a new instance of the <see cref="SectionViewModelFactory" /> class.
		/// </summary>
		/// <param name="container">The container<see cref="IDependencyContainer" />.</param>
		public SectionViewModelFactory(IDependencyContainer container)
		{
			_container = container;
		}

		private IDependencyContainer Container => _container;

		/// <summary>
		/// Creates the view model for a section.
		/// </summary>
		/// <param name="section">The section<see cref="ConfigSectionBase" />.</param>
		/// <returns>The <see cref="AssaySectionViewModel" />, or null if the section is of no known kind.</returns>
		public AssaySectionViewModel CreateViewModel(ConfigSectionBase section)
		{
			// The type tests run in this order and the first match wins, so a section deriving
			// from more than one listed type gets the view model of the earliest test; reordering
			// these checks can change which editor appears.
			var overview = section as OverviewSection;
			if (overview != null)
				return new OverviewViewModel(Container, overview);

			var measurement = section as MeasurementSection;
			if (measurement != null)
				return new ITabbedImportTarget(Container, measurement);

			var expressionBySampleGroup = section as ExpressionBySampleGroupSection;
			if (expressionBySampleGroup != null)
				return new ExpressionBySampleGroupEditor(Container, expressionBySampleGroup);

			var doseResponse = section as DoseResponseSection;
			if (doseResponse != null)
				return new DoseResponseCurvesEditor(Container, doseResponse);

			var racksLayout = section as RacksLayoutSection;
			if (racksLayout != null)
				return new LayoutManagementSectionViewModel(Container, racksLayout);

			// Parameter tables are not mapped by section type alone; CreateParamTableViewModel
			// chooses among several editors from the table's data type.
			var paramTable = section as TransformParameterSection;
			if (paramTable != null)
				return CreateParamTableViewModel(paramTable);

			var paramEntry = section as ParamEntrySection;
			if (paramEntry != null)
				return new TransformParameterEditor(Container, paramEntry);

			var layoutImportTarget = section as LayoutImportTarget;
			if (layoutImportTarget != null)
				return new ContainerParamSectionViewModel(Container, layoutImportTarget);

			var plainSection = section as PlainConfigSection;
			if (plainSection != null)
				return new Container2(Container, plainSection);

			var tweakCombo = section as TweakComboSection;
			if (tweakCombo != null)
				return new TweakComboViewModel(Container, tweakCombo);

			// Null, not an exception, marks an unknown section kind; it is also the result for a
			// null section, since every as-cast above then yields null.
			return null;
		}

		private AssaySectionViewModel CreateParamTableViewModel(TransformParameterSection section)
		{
			// Details.Type is nullable; a table with no type falls back to SeriesTableViewModel
			// instead of null.
			var type = section.Details.Type;
			if (!type.HasValue)
				return new SeriesTableViewModel(Container, section);

			switch (type.Value)
			{
				case assaySectionParamTableDataType.StandardConcs:
					return new CalibratorTableViewModel(Container, section);
				case assaySectionParamTableDataType.DilutionFactors:
					return new SeriesTableEditorViewModel(Container, section);
				case assaySectionParamTableDataType.DoseReplicateSampleTableData:
					return new SampleTableViewModel(Container, section);
				case assaySectionParamTableDataType.Dose:
					return new DoseGroupViewModel(Container, section);
				// Any other data type value yields null, which CreateViewModel passes back just as
				// it does for an unknown section kind.
				default:
					return null;
			}
		}
	}
}
