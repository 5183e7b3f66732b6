/*
 * Searches the transforms of a MatrixTransformAnalysis breadth-first for the nearest one meeting a
 * condition. A transform counts as upstream of another when one of its output matrix ids equals
 * one of the other's input ids. FindParentWhere walks upstream, FindChildWhere walks downstream,
 * and FindNearestWhere runs both from the same transform and merges the results. Each method
 * returns a transform or null, together with an error message.
 */
using NormeRex.Data.Xml;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NormeRex.Data
{
    public static class SearchTransformHelper
    {
        public static Transform FindParentWhere(this MatrixTransformAnalysis config,
            Transform child, Func<Transform, bool> condition, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                Queue<Transform> queue = new Queue<Transform>();
                // Visited marks transforms already queued, so each is enqueued at most once and a
                // cycle of matrix links cannot keep the search running forever.
                HashSet<Transform> visited = new HashSet<Transform>();
                queue.Enqueue(child);
                visited.Add(child);

                while (queue.Count > 0)
                {
                    Transform current = queue.Dequeue();
                    // The start transform is tested first, and breadth-first order means a match
                    // has the fewest links to the start; ties go to list order.
                    if (condition(current)) return current;

                    // All transforms are rescanned at each step: one is a parent when any of its
                    // output ids equals any input id of current.
                    foreach (Transform parent in config.Transforms.Transform
                        .Where(t => t.Matrices.Output.Any(o => current.Matrices.Input.Any(i => i.Id == o.Id))))
                    {
                        if (!visited.Contains(parent))
                        {
                            queue.Enqueue(parent);
                            visited.Add(parent);
                        }
                    }
                }
                // No match gives null with errorMessage still null, which tells it apart from a
                // failure.
                return null;
            }
            catch (Exception ex)
            {
                // Any exception during the walk, including one from condition, becomes a message
                // instead of being thrown.
                errorMessage = ex.Message;
                return null;
            }
        }

        public static Transform FindNearestWhere(this MatrixTransformAnalysis config,
            Transform selectedTransform, Func<Transform, bool> condition, out string errorMessage)
        {
            errorMessage = null;
            string parentErrorMessage;
            // Both directions are always searched, even when one of them finds a match.
            var parentStandardCurveFitTransform = config.FindParentWhere(selectedTransform, condition, out parentErrorMessage);
            string childErrorMessage;
            var childStandardCurveFitTransform = config.FindChildWhere(selectedTransform, condition, out childErrorMessage);

            // A match both upstream and downstream counts as ambiguous and returns null with an
            // error; the selected transform matching itself is found by both and is returned.
            if (parentStandardCurveFitTransform != null && childStandardCurveFitTransform != null
                && !ReferenceEquals(parentStandardCurveFitTransform, childStandardCurveFitTransform))
            {
                errorMessage = "There is more than one Standard Curve Fit transform.";
                return null;
            }

            if (parentStandardCurveFitTransform == null && childStandardCurveFitTransform == null)
            {
                // The missing-transform message is set only when neither search reported an
                // exception.
                if (string.IsNullOrWhiteSpace(parentErrorMessage + childErrorMessage))
                {
                    errorMessage = "There is no Standard Curve Fit transform defined.";
                    return null;
                }
            }
            // At this point there is at most one distinct match, and it is returned.
            return parentStandardCurveFitTransform ?? childStandardCurveFitTransform;
        }

        public static Transform FindChildWhere(this MatrixTransformAnalysis config,
            Transform parent, Func<Transform, bool> condition, out string errorMessage)
        {
            errorMessage = null;
            try
            {
                var queue = new Queue<Transform>();
                var visited = new HashSet<Transform>();
                queue.Enqueue(parent);
                visited.Add(parent);

                while (queue.Count > 0)
                {
                    Transform current = queue.Dequeue();
                    if (condition(current)) return current;

                    // This mirrors the upstream step: a child takes one of current's output ids as
                    // an input.
                    foreach (Transform child in config.Transforms.Transform
                        .Where(t => t.Matrices.Input.Any(i => current.Matrices.Output.Any(o => o.Id == i.Id))))
                    {
                        if (!visited.Contains(child))
                        {
                            queue.Enqueue(child);
                            visited.Add(child);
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
