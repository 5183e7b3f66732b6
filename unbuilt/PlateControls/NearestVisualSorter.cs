using System;
using System.Collections;
using System.Windows.Media.Media3D;

namespace PlateControls
{
    /// <summary>
    /// Provides a method to sort a visual collection based on the 'distance' of all Point3Ds to a point.
    /// </summary>
    class NearestVisualSorter
    {
        /// <summary>
        /// Sorts the visual collection on the 'distance' of all Point3Ds in that visual collection
        /// to a given point, farthest first.
        /// </summary>
        /// <param name="point">The point with which the distance of the Point3Ds in the visual collection are compared.</param>
        /// <param name="visuals">The collection of visuals that should be sorted.</param>
        /// <param name="transform">The transform applied to each visual's position before measuring.</param>
        public static void ReorderByDistance(Point3D point, Visual3DCollection visuals, Transform3D transform)
        {
            // Holds one VisualDistance per visual so each distance is computed once, before
            // sorting.
            ArrayList list = new ArrayList();

            // first make a list that contains all the point3d's of the 3d visual objects
            foreach (Visual3D visual in visuals)
            {
                Point3D position = new Point3D();                    // reset position
                if (visuals.Count != 0)
                {
                    // Only exact type matches count. A subclass of these types, or any other
                    // visual, falls through and is measured from the origin.
                    if (visual.GetType() == typeof(PlateMarker3D))
                    {
                        PlateMarker3D marker = (PlateMarker3D)visual;
                        position = new Point3D(marker.CenterX, marker.CenterY, marker.CenterZ);
                    }
                    else if (visual.GetType() == typeof(PlateVisual))
                    {
                        PlateVisual plateVisual = (PlateVisual)visual;
                        // Plate visuals are measured at height zero, so only their X and Z offsets
                        // affect the order.
                        position = new Point3D(plateVisual.OffsetX, 0, plateVisual.OffsetZ);
                    }
                    else if (visual.GetType() == typeof(PlateShape3D))
                    {
                        PlateShape3D shape = (PlateShape3D)visual;
                        position = new Point3D(shape.OriginX, shape.OriginY, shape.OriginZ);

                    }
                }
                // The transform is applied to the item's position, not to the viewing point, so
                // both are compared in the same space.
                double distance = Point3D.Subtract(point, transform.Transform(position)).Length;
                list.Add(new VisualDistance(distance, visual));
            }
            // sort the list on distance
            list.Sort(new DistanceComparer(SortDirection.Descending));
            // delete the contents of the old collection
            visuals.Clear();
            // and copy the items from the list in the collection
            foreach (VisualDistance item in list)
            {
                // Farthest items are re-added first, so nearer items come later in the collection.
                visuals.Add(item.Visual);
            }
        }

        /// <summary>
        /// A private class needed or sorting.
        /// </summary>
        private class VisualDistance
        {
            public double Distance;
            public Visual3D Visual;
            public VisualDistance(double distance, Visual3D visual)
            {
                this.Distance = distance;
                this.Visual = visual;
            }
        };

        /// <summary>
        /// An extra sorting method.
        /// </summary>
        private class DistanceComparer : IComparer
        {
            private SortDirection direction;
            public DistanceComparer(SortDirection direction)
            {
                this.direction = direction;
            }
            /// <summary>
            /// Distances are scaled by 100 and truncated to int, so pairs less than 0.01 apart
            /// compare as equal. For example, 2.004 and 2.001 give (int)0.3 = 0. ArrayList.Sort is
            /// unstable, so the order of such pairs is not fixed.
            /// </summary>
            int IComparer.Compare(Object x, Object y)
            {
                double distanceX = ((VisualDistance)x).Distance;
                double distanceY = ((VisualDistance)y).Distance;
                if (this.direction == SortDirection.Ascending)
                    return (int)(distanceX * 100 - distanceY * 100);
                else return (int)(-(distanceX * 100 - distanceY * 100));
            }
        }

        /// <summary>
        /// An enum needed by the comparer.
        /// </summary>
        private enum SortDirection
        {
            Ascending,
            Descending
        }

    }
}
