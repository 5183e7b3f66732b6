/*
 * Builds a MatrixFacade for one output matrix of a transform, deriving its type, time view, axes
 * and units from the transform settings and its input matrices. Build stores the output matrix and
 * transform in properties, resolves the first input and the first kinetic input, and then
 * assembles the matrix, settings and units, which all read that stored state. A builder instance
 * therefore holds one build's state at a time, and each Build call overwrites the previous one.
 * Units start from transform-level units and, for standard curve fits with multiplex settings, can
 * be overridden per container.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace Assays
{
	internal class OutputMatrixBuilder : MatrixDefinitionBuilder
	{
		public OutputMatrixBuilder(MatrixCollection collection, string defaultFlagLabel) : base(collection)
		{
			DefaultFlagLabel = defaultFlagLabel;
		}

		private OutputMatrix OutputMatrix { get; set; }

		private Transform Transform { get; set; }

		private string DefaultFlagLabel { get; }

		protected override string MatrixId => OutputMatrix.Id;

		protected override string ConfiguredName => OutputMatrix.Name;

		protected override string ConfiguredUnits => null;

		private MatrixFacade InputFirst { get; set; }

		private MatrixFacade InputKinetic { get; set; }

		/// <summary>
		/// The two null checks and the two input lookups must run before BuildMatrix, LoadSettings
		/// and BuildUnits, because the overridden members and helpers read these properties.
		/// </summary>
		public MatrixFacade Build(OutputMatrix outputMatrix, Transform transform)
		{
			OutputMatrix = outputMatrix ?? throw new ArgumentNullException(nameof(outputMatrix));
			Transform = transform ?? throw new ArgumentNullException(nameof(transform));

			InputFirst = GetInputFirst();
			InputKinetic = GetInputKinetic();

			// A null FlagLabel on the output falls back to the label passed to the constructor.
			string flagLabel = OutputMatrix.FlagLabel.GetValueOrDefault(DefaultFlagLabel);
			var item = MatrixFacade.Create(BuildMatrix(), LoadSettings(), BuildUnits());
			item.FlagLabel = flagLabel;
			return item;
		}

		/// <summary>
		/// XAxisTimeViewTypeSpecified is true only when a view resolved. Otherwise
		/// GetValueOrDefault supplies the enum's default member, and Enum.Parse maps it by name
		/// into MatrixXAxisTimeViewType, so both enums need matching member names.
		/// </summary>
		protected override Matrix CreateMatrix()
		{
			var transformView = TransformView;

			var matrix = new Matrix
			{
				Type = GetMatrixType(),
				XAxisTimeViewTypeSpecified = transformView != null,
				XAxisTimeViewType = (MatrixXAxisTimeViewType)Enum.Parse(typeof(MatrixXAxisTimeViewType), transformView.GetValueOrDefault().ToString()),
				Axes = BuildAxes().ToArray()
			};

			return matrix;
		}

		/// <summary>
		/// This yields at most one axis, cloned from axis 0 of the first kinetic input. With no
		/// kinetic input, the matrix gets an empty axis array.
		/// </summary>
		private IEnumerable<MatrixAxis> BuildAxes()
		{
			if (InputKinetic != null)
				yield return ModelSerializer.Clone(InputKinetic.GetAxis(0), false);
		}

		/// <summary>
		/// A kinetic output type takes the kinetic input's concrete type when one exists.
		/// Non-kinetic output types are kept unchanged.
		/// </summary>
		private MatrixType GetMatrixType()
		{
			var matrixType = OutputMatrixType;
			var inputMatrixType = InputKinetic?.Type;
			return matrixType.IsKinetic() ? inputMatrixType ?? matrixType : matrixType;
		}

		/// <summary>
		/// The output's type depends on its position in the transform's output array as well as on
		/// the transform class.
		/// </summary>
		private MatrixType OutputMatrixType
		{
			get
			{
				int index = Array.IndexOf(Transform.Matrices.Output, OutputMatrix);
				return TransformRelevance.GetOutputMatrixType(Transform.ClassName, index);
			}
		}

		/// <summary>
		/// An explicit time view in XY-based settings wins. Otherwise the value comes from whatever
		/// ResetTimeViewType assigns to a null view.
		/// </summary>
		private XAxisTimeViewType? TransformView
		{
			get
			{
				var xyBase = XYBaseCast.AsXYBase(Transform.Settings?.Item);
				if (xyBase != null && xyBase.XAxisTimeViewTypeSpecified)
					return xyBase.XAxisTimeViewType;

				XAxisTimeViewType? view = null;
				TimeViewResetter.ResetTimeViewType(ref view);
				return view;
			}
		}

		private UnitsProvider BuildUnits()
		{
			var units = GetBaseUnits();
			foreach (var (index, containerUnits) in GetRandomCurveUnits())
				units.SetUnitsForContainer(index, containerUnits);

			return units;
		}

		private UnitsProvider GetBaseUnits()
		{
			var inputUnits = GetUnits();
			// Inherited units are copied from the first input only when the configured units are a
			// parent path and that input actually has units.
			if (!UnitsProvider.IsParentPath(inputUnits) || InputFirst.Units.HasNoUnits())
				return new UnitsProvider(inputUnits);

			return InputFirst.Units.CopyUniform();
		}

		private IEnumerable<(int Index, string Units)> GetRandomCurveUnits()
		{
			if (Transform.ClassName != ClassName.StandardCurveFit)
				return Enumerable.Empty<(int Index, string Units)>();

			return GetRandomCurveUnitsCore();
		}

		private IEnumerable<(int Index, string Units)> GetRandomCurveUnitsCore()
		{
			var settings = CurveFitSettingsCast.AsStandardCurveFitSettings(Transform.Settings?.Item);
			if (settings == null)
				yield break;

			var multiplex = MultiplexSettingsCast.AsMultiplexSettings(settings.Item);
			if (multiplex == null)
				yield break;

			// Containers with a parent-path Units value take the first input's units at the same
			// index, and explicit units are used as given. Containers with empty units yield
			// nothing, so the base units stay in place for them.
			for (int i = 0; i < MultiplexSettingsContainerCounter.GetLength(multiplex.Container); i++)
			{
				var container = multiplex.Container[i];
				if (UnitsProvider.IsParentPath(container.Units))
				{
					yield return (i, InputFirst.GetUnits(i));
				}
				else if (!string.IsNullOrEmpty(container.Units))
				{
					yield return (i, container.Units);
				}	
			}
		}

		private string GetUnits()
		{
			// Library-based curve fits read units from the serialized curve file. Without
			// settings, the units come from StringHolder.CurrentString.
			return Transform.ClassName == ClassName.StandardCurveFitFromLibrary ? GetUnitsFromInterpolationTransform() : 
				(Transform.Settings == null ? StringHolder.CurrentString : Transform.Settings.Units);
		}

		private string GetUnitsFromInterpolationTransform()
		{
			var settings = TransformSettingsCast.AsTransformSettingsStandardCurveFit(Transform.Settings?.Item);
			if (settings == null)
				return null;

			// A missing settings object, or a null curve or null TransformSettings from the
			// deserializer, makes this return null.
			var curve = ModelSerializer.DeserializeFile<Curve>(settings.CurveFilePath, true);
			return curve?.TransformSettings?.Units;
		}

		private MatrixFacade GetInputFirst()
		{
			return GetInputs().FirstOrDefault();
		}

		private MatrixFacade GetInputKinetic()
		{
			return GetInputs().FirstOrDefault(x => x.Type.IsKinetic());
		}

		/// <summary>
		/// At least one input is required. Each input id is resolved through the collection's
		/// indexer, and the query runs again on every enumeration.
		/// </summary>
		private IEnumerable<MatrixFacade> GetInputs()
		{
			var inputs = Transform.Matrices.Input;
			if (inputs == null || !inputs.Any())
				throw new InvalidOperationException($"The transform must have at least one input matrix");

			return inputs.Select(x => x.Id)
				.Select(x => Collection[x]);
		}
	}
}
