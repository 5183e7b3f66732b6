/*
 * Builds editable configuration section objects for the import wizard from assay configuration
 * sections. The Sample IDs and Results sections come from fixed assaySection defaults.
 * CreateSection dispatches on a loaded section's id, and for Transform sections it also dispatches
 * on which payload the section carries. The static Map helpers copy serialized fields into detail
 * objects and fill in defaults for optional values that are absent. The two constructor
 * dependencies are held for the factory's lifetime and supply the measurement and rack sections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.Assays;
using NormeRex.Desktop.Analysis.Models;
using NormeRex.Data.Xml;

namespace ImportWizard
{
	internal class SectionFactory
	{
		private readonly ConfigParameters parameters;
		private readonly SupportedMeasurements measurements;

		public SectionFactory(ConfigParameters parameters, SupportedMeasurements measurements)
		{
			this.parameters = parameters ?? throw new ArgumentNullException(nameof(parameters));
			this.measurements = measurements ?? throw new ArgumentNullException(nameof(measurements));
		}

		private ConfigParameters Parameters { get { return parameters; } }
		private SupportedMeasurements Measurements { get { return measurements; } }

		public ConfigSectionBase CreateSampleIdsSection()
		{
			// The column types are read from the config parameters on every call, so each call
			// builds a new layout and section.
			var layout = ParamTableDetails.CreateSampleIds(GetSampleIdsTypes());
			return new TransformParameterSection(GetDefaultSampleIdSection(), layout);
		}

		private int[] GetSampleIdsTypes()
		{
			return Parameters.GetSampleIdsTypes();
		}

		private assaySection GetDefaultSampleIdSection()
		{
			return new assaySection { id = assaySectionID.InputSampleIDs, typeSpecified = true, type = assaySectionType.InputTable, customName = "Sample IDs" };
		}

		public ConfigSectionBase CreateResultsSection()
		{
			return new PlainConfigSection(GetDefaultMeasurementsSection());
		}

		private assaySection GetDefaultMeasurementsSection()
		{
			return new assaySection { id = assaySectionID.InputMeasurements, typeSpecified = true, type = assaySectionType.InputSummary, customName = "Results" };
		}

		/// <remarks>
		/// N.b. this function is responsible for instantiating all user editable sections of an assay configuration file, so any
		/// addition of new section types <em>must</em> be reflected here.
		/// </remarks>
		public ConfigSectionBase CreateSection(assaySection sec)
		{
			// Any id not matched here yields null, so callers must handle sections this factory
			// does not build.
			switch (sec.id)
			{
				case assaySectionID.PluginMeasurement:
					return new MeasurementSection(sec, Measurements);

				case assaySectionID.InputRack:
					// The rack section receives only Measurements.IsRack, not the whole
					// measurement set.
					return new RacksLayoutSection(sec, Measurements.IsRack);

				case assaySectionID.Overview:
					return new OverviewSection(sec);

				case assaySectionID.Transform:
					return CreateGenericParameterSection(sec);

				default:
					return null;
			}
		}

		private static ConfigSectionBase CreateGenericParameterSection(assaySection sec)
		{
			// The checks run in a fixed order, so a section carrying several payloads is built
			// from the first one found: ParamTable wins over ParamEntry, and so on down to
			// DoseResponseCurves. With none present the result is null.
			if (sec.ParamTable != null)
			{
				var layout = MapParamTable(sec.ParamTable);
				return new TransformParameterSection(sec, layout);
			}
			else if (sec.ParamEntry != null && sec.ParamEntry.Any())
			{
				var vals = sec.ParamEntry.Select(MapParamEntry).ToList();
				return new ParamEntrySection(sec, vals);
			}
			else if (sec.ParamLayout != null)
			{
				var data = MapParamLayout(sec.ParamLayout);
				return new LayoutImportTarget(sec, data);
			}
			else if (sec.TweakCombo != null)
			{
				var data = MapTweakCombos(sec.TweakCombo);
				return new TweakComboSection(sec, data);
			}
			else if (sec.ExpressionBySampleGroup != null)
			{
				return new ExpressionBySampleGroupSection(sec, sec.ExpressionBySampleGroup);
			}
			else if (sec.DoseResponseCurves != null)
			{
				return new DoseResponseSection(sec, sec.DoseResponseCurves);
			}

			return null;
		}

		private static ParamTableDetails MapParamTable(assaySectionParamTable source)
		{
			return source == null ? null : new ParamTableDetails(source);
		}

		private static ParamEntryDetails MapParamEntry(assaySectionParamEntry source)
		{
			if (source == null) return null;
			// Each value guarded by its Specified flag falls back when that flag is false: Data
			// becomes 0.0, ReadOnly becomes false and TransNum becomes null.
			var value = source.DataSpecified ? source.Data : 0.0;
			var isReadOnly = source.ReadOnlySpecified && source.ReadOnly;
			byte? transNum = source.TransNumSpecified ? source.TransNum : null;
			return new ParamEntryDetails(source.id, source.NameTitle, transNum, value, isReadOnly, source.MtaXPath);
		}

		private static ParamLayoutDetails MapParamLayout(assaySectionParamLayout source)
		{
			// A null DefaultValues becomes an empty string and surrounding whitespace is trimmed,
			// so " 1,2 " becomes "1,2". Mode defaults to DataGrid when it is not specified.
			return new ParamLayoutDetails
			{
				Id = source.id,
				TransNum = source.TransNumSpecified ? source.TransNum : null,
				Description = source.Description,
				DefaultValue = source.DefaultValue,
				DefaultValues = (source.DefaultValues ?? "").Trim(),
				Mode = source.ModeSpecified ? source.Mode : assaySectionParamLayoutMode.DataGrid,
				EditableTypes = source.EditableTypes,
				IsReadOnly = source.ReadOnlySpecified && source.ReadOnly
			};
		}

		private static IEnumerable<TweakComboDetails> MapTweakCombos(assaySectionTweakCombo[] source)
		{
			// Select is deferred, so each combo is mapped only when the result is enumerated.
			// ToDictionary throws if two options share a Name.
			return source.Select(c => new TweakComboDetails
			{
				Id = c.id,
				Label = c.Label,
				Namespaces = c.Namespaces.Namespace,
				XPathRoot = c.Options.XPathRoot,
				Tweaks = c.Options.Option.ToDictionary(o => o.Name, o => o.Tweak)
			});
		}
	}
}
