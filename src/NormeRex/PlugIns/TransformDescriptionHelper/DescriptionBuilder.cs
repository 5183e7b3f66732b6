/*
 * Builds a one-line text description of an analysis step (a Transform) from its settings.
 * GetDescription checks its inputs, pairs the context and transform in a DescriptionRequest, and
 * picks a handler by the transform's ClassName from a table built in the constructor. Each handler
 * casts the settings item through _GetAttribute, which also attaches the context, the settings
 * types and the step's descriptor text. The handler's result then passes through AddSampleTypes
 * and AddSampleTypesPlural, in that order, before its Text is returned. Class names missing from
 * the table fall back to a generic description typed as object.
 */
using System;
using System.Collections.Generic;
using Core;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;
using NormeRex.PlugIns.TransformDescriptionHelper;

namespace NormeRex.PlugIns.TransformDescriptionHelper
{
	public class DescriptionBuilder
	{
		/// <summary>
		/// Used only by the StandardCurveFitFromLibrary handler. The constructor does not check it
		/// for null.
		/// </summary>
		private readonly ICurveLibrary _curveLibrary;
		/// <summary>
		/// Filled once in the constructor and not modified afterwards, so every call to
		/// GetDescription uses the same lookup.
		/// </summary>
		private readonly Dictionary<ClassName, DescriptionHandler> _replacers;

		public DescriptionBuilder( ICurveLibrary curveLibrary )
		{
			_curveLibrary = curveLibrary;
			// The handler lambdas read CurveLibrary when they are invoked, not when the table is
			// built. Any failure in building the table makes the constructor throw.
			_replacers    = _GetReplacers();
		}

		private ICurveLibrary CurveLibrary
		{
			get { return _curveLibrary; }
		}

		private Dictionary<ClassName, DescriptionHandler> Replacers
		{
			get { return _replacers; }
		}

		/// <summary>
		/// Handlers return a DescriptionBase rather than a string so that GetDescription can still
		/// add the sample-type text before it reads Text.
		/// </summary>
		private delegate DescriptionBase DescriptionHandler( DescriptionRequest container );

		/// <summary>
		/// Groups the context and the transform so that each handler takes a single argument; both
		/// are fixed at construction.
		/// </summary>
		private class DescriptionRequest
		{
			private readonly DescriptionContext _context;
			private readonly Transform _transform;

			public DescriptionRequest( DescriptionContext context, Transform transform )
			{
				_context   = context;
				_transform = transform;
			}

			public DescriptionContext Context
			{
				get { return _context; }
			}

			public Transform Transform
			{
				get { return _transform; }
			}
		}

		/// <summary>
		/// Several step types share one handler when their settings implement a common interface;
		/// for example, the five expression types (matrix, dual matrix, by sample replicates, auto
		/// flag and scan flag) all use DescribeExpression. A duplicate ClassName key in this
		/// initializer throws ArgumentException when the builder is constructed.
		/// </summary>
		private Dictionary<ClassName, DescriptionHandler> _GetReplacers()
		{
			// In each entry the lambda parameter named _ is the DescriptionRequest. The type
			// argument of _GetAttribute is the cast target for Settings.Item. A mismatch therefore
			// throws only when that handler runs, not when the table is built. XYExpression and
			// XYDualExpression share DescribeXYExpression and differ only in the string literal
			// they pass.
			return new Dictionary<ClassName, DescriptionHandler>
			       {
			       { ClassName.Factor,
			         _ => TransformDescriptions.DescribeFactor( _GetAttribute<TransformSettingsFactor>( _ ) ) },
			       { ClassName.DilutionFactors,
			         _ => TransformDescriptions.DescribeDilutionFactors( _GetAttribute<TransformSettingsDilutionFactors>( _ ) ) },
			       { ClassName.StandardCurveFit,
			         _ => TransformDescriptions.DescribeStandardCurveFit( _GetAttribute<StandardCurveFitSettings>( _ ) ) },
			       { ClassName.StandardCurveFitFromLibrary,
			         _ => TransformDescriptions.DescribeStandardCurveFromLibrary( _GetAttribute<TransformSettingsStandardCurveFitFromLibrary>( _ ), CurveLibrary ) },
			       { ClassName.GeneralCurveFit,
			         _ => TransformDescriptions.DescribeGeneralCurveFit( _GetAttribute<GeneralCurveFitSettings>( _ ) ) },
			       { ClassName.XYReductionAreaUnderCurve,
			         _ => TransformDescriptions.DescribeAreaUnderCurve( _GetAttribute<MatrixTransformAnalysisTransformsTransformSettingsXYReductionAreaUnderCurve>( _ ) ) },
			       { ClassName.XYReductionMaximumSlope,
			         _ => TransformDescriptions.DescribeMaximumSlope( _GetAttribute<MatrixTransformAnalysisTransformsTransformSettingsXYReductionMaximumSlope>( _ ) ) },
			       { ClassName.Percentage,
			         _ => TransformDescriptions.DescribePercentage( _GetAttribute<TransformSettingsPercentage>( _ ) ) },
			       { ClassName.XYFit,
			         _ => TransformDescriptions.DescribeXYFit( _GetAttribute<TransformSettingsXYFit>( _ ) ) },
			       { ClassName.XYReductionFitParameter,
			         _ => TransformDescriptions.DescribeXYReductionFitParameter( _GetAttribute<MatrixTransformAnalysisTransformsTransformSettingsXYReductionFitParameter>( _ ) ) },
			       { ClassName.DoseResponseCurves,
			         _ => TransformDescriptions.DescribeDoseResponseCurves( _GetAttribute<DoseResponseCurvesSettings>( _ ) ) },
			       { ClassName.ExpressionBySampleType,
			         _ => TransformDescriptions.DescribeExpressionBySampleType( _GetAttribute<TransformSettingsExpressionBySampleType>( _ ) ) },
			       { ClassName.ExpressionBySampleGroup,
			         _ => TransformDescriptions.DescribeExpressionBySampleGroup( _GetAttribute<MatrixTransformAnalysisTransformsTransformSettingsExpressionBySampleGroup>( _ ) ) },
			       { ClassName.ClusterAnalysis,
			         _ => TransformDescriptions.DescribeClusterAnalysis( _GetAttribute<TransformSettingsClusterAnalysis>( _ ) ) },
			       { ClassName.XYExpression,
			         _ => TransformDescriptions.DescribeXYExpression( _GetAttribute<IXYExpressionTransformSettings>( _ ), "y" ) },
			       { ClassName.XYDualExpression,
			         _ => TransformDescriptions.DescribeXYExpression( _GetAttribute<IXYExpressionTransformSettings>( _ ), "x - y" ) },
			       { ClassName.MatrixExpression,
			         _ => TransformDescriptions.DescribeExpression( _GetAttribute<IExpressionTransformSettings>( _ ) ) },
			       { ClassName.DualMatrixExpression,
			         _ => TransformDescriptions.DescribeExpression( _GetAttribute<IExpressionTransformSettings>( _ ) ) },
			       { ClassName.ExpressionBySampleReplicates,
			         _ => TransformDescriptions.DescribeExpression( _GetAttribute<IExpressionTransformSettings>( _ ) ) },
			       { ClassName.AutoFlag,
			         _ => TransformDescriptions.DescribeExpression( _GetAttribute<IExpressionTransformSettings>( _ ) ) },
			       { ClassName.ScanFlag,
			         _ => TransformDescriptions.DescribeExpression( _GetAttribute<IExpressionTransformSettings>( _ ) ) },
			       { ClassName.BlankCorrection,
			         _ => TransformDescriptions.DescribeBlankCorrection( _GetAttribute<IBlankCorrectionTransformSettings>( _ ) ) },
			       { ClassName.XYBlankCorrection,
			         _ => TransformDescriptions.DescribeBlankCorrection( _GetAttribute<IBlankCorrectionTransformSettings>( _ ) ) },
			       { ClassName.ScanBlankCorrection,
			         _ => TransformDescriptions.DescribeBlankCorrection( _GetAttribute<IBlankCorrectionTransformSettings>( _ ) ) },

			       { ClassName.XYReductionPeak,
			         _ => TransformDescriptions.WrapReductionPeak( _GetAttribute<IReductionPeakTransformSettings>( _ ) ) },
			       { ClassName.ScanReductionPeak,
			         _ => TransformDescriptions.WrapReductionPeak( _GetAttribute<IReductionPeakTransformSettings>( _ ) ) },

			       { ClassName.XYReductionPeakFit,
			         _ => TransformDescriptions.DescribeXYReductionPeakFit( _GetAttribute<TransformSettingsXYReductionPeakFit>( _ ) ) },
			       { ClassName.XYReductionYAtX,
			         _ => TransformDescriptions.DescribeCursor( _GetAttribute<IXYReductionAtBasedTransformSettings>( _ ) ) },
			       { ClassName.XYReductionXAtY,
			         _ => TransformDescriptions.DescribeCursor( _GetAttribute<IXYReductionAtBasedTransformSettings>( _ ) ) },
			       { ClassName.XYReductionXBetweenY,
			         _ => TransformDescriptions.DescribeCursor( _GetAttribute<IXYReductionAtBasedTransformSettings>( _ ) ) },

			       { ClassName.ReplicateOutlierRemoval,
			         _ => TransformDescriptions.DescribeReplicateOutlierRemoval( _GetAttribute<IReplicateOutlierRemovalTransformSettings>( _ ) ) },
			       { ClassName.XYOutlierRemovalForHorizontal,
			         _ => TransformDescriptions.DescribeReplicateOutlierRemoval( _GetAttribute<IReplicateOutlierRemovalTransformSettings>( _ ) ) }
			       };
		}

		/// <summary>
		/// Returns null when there is nothing to describe and throws only for a null context.
		/// Exceptions from a handler, such as a failed cast, propagate to the caller.
		/// </summary>
		public string GetDescription( DescriptionContext context, Transform transform )
		{
			if ( context == null )
				throw new ArgumentNullException( "context" );

			// The ?. operator covers both a null Settings and a null Item. Past this check every
			// handler and _GetAttribute can read Settings.Item without guarding against null.
			if ( transform == null
			     || transform.Settings?.Item == null )
				return null;

			var container  = new DescriptionRequest( context, transform );

			// Wrapping order matters: AddSampleTypes receives the handler's raw result, and
			// AddSampleTypesPlural receives what AddSampleTypes returns. Text is read only from
			// the outermost result.
			return TransformDescriptions.AddSampleTypesPlural(
			           TransformDescriptions.AddSampleTypes(
			               _GetReplacer( transform.ClassName ).Invoke( container ) ) ).Text;
		}

		/// <summary>
		/// Never returns null, so the Invoke in GetDescription always has a delegate to call.
		/// </summary>
		private DescriptionHandler _GetReplacer( ClassName className )
		{
			DescriptionHandler replacer;
			if ( !Replacers.TryGetValue( className, out replacer ) )
				return _ => _GetAttribute<object>( _ );

			return replacer;
		}

		/// <summary>
		/// The explicit (T) cast throws InvalidCastException when the item is not a T. The
		/// descriptor lookup runs on every call, including the object fallback.
		/// </summary>
		private ItemDescription<T> _GetAttribute<T>( DescriptionRequest container )
		{
			return new ItemDescription<T>( (T) container.Transform.Settings.Item, container.Context,
					container.Transform.Settings.Types, _GetTransformDescriptor(container.Transform.ClassName));
		}

		/// <summary>
		/// The plain indexer has no fallback of its own. Every class name that reaches
		/// _GetAttribute, including the ones that use the generic handler, must therefore be
		/// present in DictionaryInfo.
		/// </summary>
		private string _GetTransformDescriptor( ClassName className )
		{
			return TransformsInformation.DictionaryInfo[ className ].Description;
		}
	}
}
