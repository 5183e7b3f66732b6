using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex.Data.Xml;

namespace NormeRex.Data.Helpers
{
    public static class SearchTransformHelper
    {
        /// <remarks>
        /// This is a version of a BFS algorithm so that we travel up the tree one level at 
        /// a time until the first parent that matches the criteria.
        /// </remarks>
        public static Transform FindParentWhere(this MatrixTransformAnalysis config, Transform child, Func<Transform, bool> condition, out string errorMessage)
        {
            // Any exception during the search is caught and its message returned here, so a null
            // result can mean "not found" or "failed".
            errorMessage = null;
            try
            {
                Queue<Transform> Q = new Queue<Transform>();
                // The visited set stops cycles in the input/output links from looping forever, and
                // it keeps a transform from being queued twice.
                HashSet<Transform> visited = new HashSet<Transform>();

                Q.Enqueue(child);
                visited.Add(child);

                while (Q.Count > 0)
                {
                    Transform input = Q.Dequeue();
                    // The start transform itself is tested first, so it can be its own match.
                    if (condition(input))
                        return input;

                    // Parents are transforms whose output id matches one of this transform's input
                    // ids, compared case-insensitively.
                    foreach (Transform transform in config.Transforms.Transform.Where(t => t.Matrices.Output.Any(output => input.Matrices.Input.Any(i => String.Equals(i.Id, output.Id, StringComparison.OrdinalIgnoreCase)))))
                    {
                        if (!visited.Contains(transform))
                        {
                            Q.Enqueue(transform);
                            visited.Add(transform);
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Searches both up and down from the selected transform. A match on both sides counts as
        /// ambiguous and gives null with an error message.
        /// </summary>
        public static Transform FindNearestWhere(this MatrixTransformAnalysis config, Transform selectedTransform, Func<Transform, bool> condition, out string errorMessage)
        {
            errorMessage = null;
            string pErrorMessage;
            // The selected transform is tested by both searches, so if it matches the condition
            // itself, both tp and tc are set to it and it is returned.
            Transform tp = config.FindParentWhere(selectedTransform, condition, out pErrorMessage);
            string cErrorMessage;
            Transform tc = config.FindChildWhere(selectedTransform, condition, out cErrorMessage);

            if (tp != null)
            {
                if (tc != null && !ReferenceEquals(tp, tc))
                {
                    errorMessage = "There is more than one Standard Curve Fit transform.";
                    return null;
                }
            }

            // When TP and TC are both null and no search failed, report that no transform is defined.
            if ( tp == null && tc == null )
            {
                // If either search failed, errorMessage stays null here even though the result is
                // null.
                if ( String.IsNullOrWhiteSpace(pErrorMessage) && String.IsNullOrWhiteSpace(cErrorMessage))
                {
                    errorMessage = "There is no Standard Curve Fit transform defined.";
                    return null;
                }
            }

            return tp ?? tc;
        }

        /// <remarks>
        /// This is a version of a BFS algorithm so that we travel down the tree one level at
        /// a time until the first child that matches the criteria.
        /// </remarks>
// ReSharper disable PossibleMultipleEnumeration
        public static Transform FindChildWhere(this MatrixTransformAnalysis config, Transform parent, Func<Transform, bool> condition, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                Queue<Transform> Q = new Queue<Transform>();
                HashSet<Transform> visited = new HashSet<Transform>();

                Q.Enqueue(parent);
                visited.Add(parent);

                while (Q.Count > 0)
                {
                    Transform output = Q.Dequeue();
                    if (condition(output))
                        return output;

                    // Children are transforms whose input id matches one of this transform's
                    // output ids, compared case-insensitively.
                    foreach (Transform transform in config.Transforms.Transform.Where(t => t.Matrices.Input.Any(i => output.Matrices.Output.Any(o => String.Equals(o.Id, i.Id, StringComparison.OrdinalIgnoreCase)))))
                    {
                        if (!visited.Contains(transform))
                        {
                            Q.Enqueue(transform);
                            visited.Add(transform);
                        }
                    }
                }
                return null;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return null;
            }
        }
    }
}
