using NormeRex.Data.Pmc;
using NormeRex.Data.Xml;
using NormeRex.PlugIns;
using NormeRex.PlugIns.Expressions;
using System.Collections.Generic;

namespace NormeRex.Analysis.Transforms.XYZInputTransforms
{
    /// <summary>
    /// This transform applies an expression to data on XYZ inputs and flag the data that meets the expression conditions
    /// </summary>
    public sealed class XYZFlag : AutoFlagTransformBase
    {
        #region Constructors/destructor

        /// <summary>Constructor for the transform</summary>
        /// <param name="transform">The transform settings</param>
        /// <param name="transformContext">The transform context</param>
        public XYZFlag(
            Transform transform,
            ITransformContext transformContext) :
            base(transform, transformContext)
        {
            
        }
        #endregion

        #region Protected properties

        /// <summary>
        /// Whether empty points should be considered flagged, for the purpose of calculating the expression
        /// </summary>
        protected override bool TreatEmptyPointAsFlagged => true;
        #endregion

        #region Protected methods

        /// <summary>
        /// Calculates the variables in the expression to evaluate for the given point
        /// </summary>
        protected override IReadOnlyDictionary<string, Variable> GetVariables(PointBase point, IPosition position)
        {
            // Non-3D points get no variables, so the expression sees nothing for them.
            if (!(point is Point3D<double> p3d))
            {
                return new Dictionary<string, Variable>();
            }

            // A point counts as flagged when either it or its position is flagged, and all three
            // variables carry that same state into the expression.
            var isFlagged = point.IsFlagged || position.IsFlagged;
            return new Dictionary<string, Variable>
            {
                ["x"] = new Variable(p3d.X, isFlagged),
                ["y"] = new Variable(p3d.Y, isFlagged),
                ["z"] = new Variable(p3d.Z, isFlagged)
            };
        }
        #endregion
    }
}
