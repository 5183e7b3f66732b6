/*
 * Reads project data from an IExternalContext and turns it into axis settings and per-sample-type
 * dictionaries. Some values come through named property lookups and others through dynamic binding
 * to members the interface does not declare. The layout helpers rebuild their results from the
 * context's layout on each call. Sample-type info falls back to the default sample types when the
 * context supplies none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Common;
using NormeRex.Common.Desktop;
using NormeRex.Data.Layout;
using static NormeRex.Data.Layout.LayoutDetails;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.Types;
using NormeRex.PlugIns.PropertyGrid;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
	internal static class ExternalContextExtensions
	{
		public static IEnumerable<string> GetSampleNames( this IExternalContext externalContext ) =>
			externalContext.GetPropertyValue<IEnumerable<string>>( propertyName: "SampleNames" );

		public static bool GetUsePlexContainers( this IExternalContext externalContext ) =>
			externalContext.GetPropertyValue<bool>( propertyName: "UsePlexContainers" );

		public static Containers<double> GetContainers( this IExternalContext externalContext ) =>
			externalContext.GetPropertyValue<Containers<double>>( propertyName: "Containers" );

		public static void UpdateAxisOptions( this IExternalContext externalContext, Matrix matrix, Transform transform, bool labelOnly )
		{
			// Any null argument makes the method a no-op.
			if ( externalContext == null || matrix == null || transform == null )
				return;
			switch ( matrix.Type )
			{
				// NotUsed and Derived matrices return here, so their axis options and transform
				// settings are left unchanged.
				case MatrixType.NotUsed: // if not selected
				case MatrixType.Derived:
					return; // nothing to change
			}
			// Dynamic dispatch binds UpdateAxisOptions(matrix) on the context's runtime type; if
			// that member is missing, the binder throws and the catch below logs a warning.
			dynamic dynamicTransform = externalContext;
			try
			{
				dynamicTransform.UpdateAxisOptions( matrix ); // x and y axis label options
				// The axis label update has already run, so labelOnly skips only the XAxisData
				// change.
				if ( labelOnly )
					return;
				dynamic transformSettings = transform.Settings.Item;
				if ( matrix.XAxisType == AxisType.Time || matrix.Type == MatrixType.Kinetics )
					transformSettings.XAxisData = XYReductionAxisDataType.Index; // not used for time, kinetic
				else
					transformSettings.XAxisData = XYReductionAxisDataType.Value;
				transformSettings.XAxisDataSpecified = true; // "fake" flag set
			}
			catch ( Exception ex )
			{
				Logger.Warn( $"Unable to UpdateAxisOptions for matrix {matrix.Name} and transform {transform.ClassName}.", ex );
			}
		}

		public static Dictionary<int, string> GetLayoutSampleTypesInfo( this IExternalContext externalContext )
		{
			var dict = new Dictionary<int, string>( TransformInformationHelper.DefaultSampleTypes );
			var sampleTypes = externalContext?.GetSampleTypes();
			if ( sampleTypes != null )
			{
				// Defaults are cleared only when the context supplies a list, so an empty list
				// yields an empty dictionary; values that do not parse as int are skipped, and a
				// repeated id makes Add throw.
				dict.Clear();
				foreach ( var item in sampleTypes )
				{
					if ( int.TryParse( item.Value, out int typeId ) )
						dict.Add( typeId, item.DisplayName );
				}
			}
			return dict;
		}

		private static List<ISelectableItem> GetSampleTypes( this IExternalContext externalContext )
		{
			dynamic dynamicContext = externalContext;
			try
			{
				// Returns null when the context is null, has no SampleTypes member (binder
				// exception swallowed) or the member is null; the caller then keeps the defaults.
				var sampleTypes = dynamicContext?.SampleTypes;
				if ( sampleTypes != null )
				{
					return new List<ISelectableItem>( sampleTypes );
				}
			}
			catch ( Microsoft.CSharp.RuntimeBinder.RuntimeBinderException ) { }
			return null;
		}

		public static Dictionary<int, int> GetLayoutTypesCount( this IExternalContext externalContext, int zContainerIndex = 0 )
		{
			dynamic externalContextDynamic = externalContext;
			try
			{
				LayoutDetails.Layout layoutFromProject = externalContextDynamic?.Layout;
				// Counts sample groups per TypeId in one z container; groups with type ids 1, 1, 2
				// give {1: 2, 2: 1}. Errors are printed and rethrown.
				return layoutFromProject
					.SampleGroups( zContainerIndex )
					.GroupBy( x => x.TypeId )
					.ToDictionary( x => x.Key, x => x.Count() );
			}
			catch ( Exception ex )
			{
				Console.WriteLine( ex );
				throw;
			}
		}

		public static Dictionary<int, int> GetLayoutNumGroupsAcrossContainers( this IExternalContext externalContext )
		{
			dynamic externalContextDynamic = externalContext;
			try
			{
				LayoutDetails.Layout layoutFromProject = externalContextDynamic?.Layout;

				var usedTypeIds = layoutFromProject.UsedSampleTypeIds.ToList();
				var result = new Dictionary<int, int>();
				foreach ( var type in usedTypeIds )
				{
					// Collects the distinct group counts for this type across every container.
					var numGroups = Enumerable.Range( 0, layoutFromProject.Containers.Count )
						.Select( x => layoutFromProject.Containers[ x ].GroupsNumsOfTypeIdCount( type ) )
						.Distinct()
						.ToList();
					if ( numGroups.Count == 1 )
						result.Add( type, numGroups[ 0 ] );
					else
					{
						// If containers disagree, the largest count wins unless any container has
						// none: counts 2 and 3 give 3, while 2 and 0 give 0.
						var maxOrZero = numGroups.All( x => x > 0 ) ? numGroups.Max() : 0;
						result.Add( type, maxOrZero );
					}
				}
				return result;
			}
			catch ( Exception )
			{
				// Any failure yields an empty dictionary instead of propagating.
				return new Dictionary<int, int>();
			}
		}
	}
}
