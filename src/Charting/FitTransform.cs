using NormeRex.Data;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;

namespace Charting
{

   /// <summary>
   /// Implementation of a transform that uses a Fit,  with a XYRanged input (mixing two types of points)
   /// </summary>
   internal sealed class FitTransform : PositionFitTransform<TransformSettingsXYFit>
   {

      /// <summary>
      /// The fit method is read from the transform settings each time it is accessed, not cached.
      /// </summary>
      protected override FitMethod FitMethod => this.TransformSettings.FitMethod;

      /// <summary>
      /// This reports false, so the base fit transform treats endpoint flags as not used by this
      /// transform.
      /// </summary>
      protected override bool UsesEndpointFlags => false;

      /// <summary>
      /// Initializes a new instance of this class.
      /// </summary>
      public FitTransform(Transform transform, ITransformContext context)
         : base(transform, context)
      {
      }
   }
}
