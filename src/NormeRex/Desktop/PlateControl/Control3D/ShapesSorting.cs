/*
 * Reorders a collection of 3D visuals from farthest to nearest the camera. AlphaSort takes one
 * reference point per visual according to its plate type and moves it through transform3D. It then
 * measures the distance to CameraPosition, sorts with DistanceComparer and refills the collection
 * in that order, so visuals nearer the camera are added later.
 */
using System;
using System.Collections;
using System.Windows.Media.Media3D;
using NormeRex.Desktop.PlateControl.Control3D.Elements;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class ShapesSorting
    {
        enum SortDirection
        {
            NearToFar,
            FarToNear,
        }

        /// <summary>
        /// Pairs a visual with its distance so the sort moves them together.
        /// </summary>
        private class VisualDistance
        {
            //distance from Camera to Visual3D
            public double distance;
            public Visual3D visual;
            public VisualDistance(double distance, Visual3D visual)
            {
                this.distance = distance;
                this.visual = visual;
            }
        }

        private class DistanceComparer : IComparer
        {
            private SortDirection _sortDirection;

            public DistanceComparer(SortDirection sortDirection)
            {
                this._sortDirection = sortDirection;
            }

            int IComparer.Compare(Object o1, Object o2)
            {
                var vdist1 = (VisualDistance) o1;
                var vdist2 = (VisualDistance) o2;

                var leftOrder = vdist1.distance;
                var rightOrder = vdist2.distance;

                if (_sortDirection == SortDirection.NearToFar)
                {
                    // Distances are scaled by 100 and the difference is truncated to int, so
                    // distances less than 0.01 apart compare as equal; for example, 3.456 against
                    // 3.452 gives (int)0.4 = 0.
                    return (int) (leftOrder * 100 - rightOrder * 100);
                }

                // FarToNear negates the result: 5 against 2 gives -300, so 5 sorts first.
                return (int)(-(leftOrder * 100 - rightOrder * 100));
            }
        }

        public ShapesSorting()
        {
        }

        public static void AlphaSort(Point3D CameraPosition, Visual3DCollection visuals, Transform3D transform3D)
        {
            var plist = new ArrayList();

            // generate an array list of the children and their distance from camera
            foreach (Visual3D child in visuals)
            {
                var childPosition = new Point3D();
                if (visuals.Count != 0)
                {
                    // These are exact type checks; a subclass of these types, or any other visual,
                    // keeps the origin (0,0,0) as its position.
                    if (child.GetType() == typeof (NumericPlate))
                    {
                        var child3D = (NumericPlate) child;
                        childPosition = new Point3D(child3D.X, child3D.Y, child3D.Z);
                    }
                    else if (child.GetType() == typeof (XYPlate))
                    {
                        var child3D = (XYPlate) child;
                        // XYPlate uses its first point, with Y fixed at 0.
                        childPosition = new Point3D(child3D.FirstPointX, 0, child3D.FirstPointZ);
                    }
                    else if (child.GetType() == typeof (XYZPlate))
                    {
                        var child3D = (XYZPlate) child;
                        childPosition = new Point3D(child3D.X, child3D.Y, child3D.Z);

                    }
                }

                // The position goes through transform3D before the distance is taken, so it is
                // compared in the same space as CameraPosition.
                var distance = Point3D.Subtract(CameraPosition, transform3D.Transform(childPosition)).Length;
                plist.Add(new VisualDistance(distance, child));
            }

            // ArrayList.Sort is not stable, so visuals whose distances compare as equal may come
            // out in any order.
            plist.Sort(new DistanceComparer(SortDirection.FarToNear));

            // clear the children
            visuals.Clear();

            // re-parent the children
            foreach (VisualDistance vpd in plist)
            {
                // The farthest visual is added first. The collection was cleared beforehand so
                // that each visual can be added again.
                visuals.Add(vpd.visual);
            }
        }

    }
}
