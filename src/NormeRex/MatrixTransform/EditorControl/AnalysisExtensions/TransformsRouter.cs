/*
 * Rewires the transform after a newly inserted one so it reads the inserted transform's outputs.
 * Follower inputs that point at any matrix the inserted transform consumes are paired by position
 * with its typed outputs. Each pair with compatible matrix types becomes a Route, and RouteInputs
 * copies the routed output id into the follower's input.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data;
using NormeRex.Data.MatrixTransform;
using NormeRex.Data.Xml;

namespace NormeRex.MatrixTransform.EditorControl.AnalysisExtensions
{
    internal class TransformsRouter
    {
        public TransformsRouter(Transform transform, Transform followingTransform)
        {
            Transform          = transform ?? throw new ArgumentNullException(nameof(transform));
            FollowingTransform = followingTransform ?? throw new ArgumentNullException(nameof(followingTransform));
        }

        private Transform Transform { get; }
        private Transform FollowingTransform { get; }

        public void RouteInputs()
        {
            // Both schemas are materialized into arrays before the first route is yielded, so
            // changing input ids here can't alter which inputs match.
            foreach (var route in BuildRoutes())
                GetFollowingTransformInput(route.To).Id = GetTransformOutput(route.From).Id;
        }

        private IEnumerable<Route> BuildRoutes()
        {
            var followingTransformInputSchema = GetFollowingInputSchemaMatchingTransformInput().ToArray();
            var transformOutputSchema         = GetTransformOutputSchema().ToArray();

            var iterations = new[]
            {
                followingTransformInputSchema.Length,
                transformOutputSchema.Length
            }.Min();

            // Pairs the i-th matching follower input with the i-th output, up to the shorter list;
            // a mismatched pair is skipped, not retried. Example: matching follower inputs at
            // indexes 0 and 2 and one output give one pair, output 0 to input 0.
            for (var i = 0; i < iterations; i++)
            {
                var followingInputMatrixType = followingTransformInputSchema[i];
                var transformOutputMatrixType = transformOutputSchema[i];

                if (!IsMatrixTypeMatch(followingInputMatrixType.MatrixType, transformOutputMatrixType.MatrixType))
                    continue;
                yield return new Route(transformOutputMatrixType.Index, followingInputMatrixType.Index);
            }
        }

        private bool IsMatrixTypeMatch(MatrixType leftType, MatrixType rightType)
        {
            if (leftType == rightType)
                return true;
            // Beyond exact equality, Endpoint and EndpointContainer count as one family and any
            // two kinetic types match each other.
            return IsEndpoint(leftType) && IsEndpoint(rightType) ||
                   leftType.IsKinetic() && rightType.IsKinetic();
        }

        private bool IsEndpoint(MatrixType type) =>
            type == MatrixType.Endpoint || type == MatrixType.EndpointContainer;

        private IEnumerable<IndexedMatrixType> GetFollowingInputSchemaMatchingTransformInput()
        {
            // Yields nothing when the inserted transform has no inputs or the follower has no
            // outputs.
            if (Transform.Matrices?.Input?.Any() != true)
                yield break;
            if (FollowingTransform.Matrices?.Output?.Any() != true)
                yield break;

            // Types come from the follower class's input schema, indexed by input slot, not from
            // the current matrix.
            var requiredMatricesType = TransformRelevance.GetInputMatrixTypeForTransform(FollowingTransform.ClassName);

            for (int i = 0; i < FollowingTransform.Matrices.Input.Length; i++)
            {
                var followingTransformInput = FollowingTransform.Matrices.Input[i];

                if (Transform.Matrices.Input.Any(x => x.Id == followingTransformInput.Id))
                    yield return new IndexedMatrixType(i, requiredMatricesType[i]);
            }
        }

        private IEnumerable<IndexedMatrixType> GetTransformOutputSchema() =>
            TransformRelevance.GetTypedTransformOutput(Transform)
                              .Select((x, i) => new IndexedMatrixType(i, x.MatrixType));

        private InputMatrix GetFollowingTransformInput(int zMatrixIndex) =>
            FollowingTransform.Matrices.Input[zMatrixIndex];

        private OutputMatrix GetTransformOutput(int zMatrixIndex) =>
            Transform.Matrices.Output[zMatrixIndex];
    }
}
