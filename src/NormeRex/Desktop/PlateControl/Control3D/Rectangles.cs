/*
 * Lays out OnePlate3D tiles on a grid, one per positive id, numbering cells row by row from 1,
 * with Columns cells per row and ControlSize units per side. An id is placed only once. Later
 * calls with the same id through the valued overload update only its height value, hover text and
 * tooltip permission. Startposition, ControlSize and Columns must be set before adding, because
 * they are read only when a plate is created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Media3D;

namespace NormeRex.Desktop.PlateControl.Control3D
{
    class Rectangles:ModelVisual3D
    {

        public Rectangles()
        {

        }

        public double ControlSize { get; set; }

        public int Columns { get; set; }

        public Point3D Startposition { get; set; }

        /// <summary>
        /// Ids already placed. Id 0 is never added, so both overloads skip it.
        /// </summary>
        List<uint> indexes = new List<uint>();

        internal void AddRectangle(uint id)
        {
            if(id>0 && !indexes.Contains(id))
            {
                indexes.Add(id);
                OnePlate3D plate = new OnePlate3D();
                plate.Id = id;
                plate.IsColor = true;
                // X is the cell centre, because the rectangle spans Width/2 on each side of
                // FirstPointX. Z is the cell's near edge: RotateX = 90 turns the upright rectangle
                // so its Height runs along +Z from FirstPointZ.
                plate.FirstPointX = Startposition.X + this.GetColumn(id) * ControlSize + (ControlSize / 2);
                plate.FirstPointY = Startposition.Y + 0.21;
                plate.FirstPointZ = Startposition.Z + this.GetRow(id) * ControlSize;
                plate.Width = ControlSize;
                plate.Height = ControlSize;
                plate.SurfaceColor = System.Windows.Media.Colors.Transparent;
                plate.RotateX = 90;
                // A plate added without a value cannot show a tooltip.
                plate.IsAllowToolTip = false;
                this.Children.Add(plate);
            }
        }

        internal void AddRectangle(uint id, double value, string hoverText)
        {
            if (id > 0 && !indexes.Contains(id))
            {
                indexes.Add(id);
                OnePlate3D plate = new OnePlate3D();
                plate.Id = id;
                plate.IsColor = true;
                plate.ReallyHeight = value;
                plate.HoverText = hoverText;
                plate.FirstPointX = Startposition.X + this.GetColumn(id) * ControlSize + (ControlSize / 2);
                plate.FirstPointY = Startposition.Y + 0.21;
                plate.FirstPointZ = Startposition.Z + this.GetRow(id) * ControlSize;
                plate.Width = ControlSize;
                plate.Height = ControlSize;
                plate.SurfaceColor = System.Windows.Media.Colors.Transparent;
                plate.RotateX = 90;
                plate.IsAllowToolTip = true;
                this.Children.Add(plate);
            }
            else if(indexes.Contains(id))
            {
                // For an existing plate, position and size are kept; only the data fields change.
                var take = getRect(id);
                if(take!=null)
                {
                    take.Id = id;
                    take.ReallyHeight = value;
                    take.HoverText = hoverText;
                    take.IsAllowToolTip = true;
                }
            }
        }


        /// <summary>
        /// Ids are 1-based and row-major, and Columns must be non-zero or the integer division
        /// throws. With Columns = 12, id 12 gives row 0, column 11, and id 13 gives row 1, column
        /// 0.
        /// </summary>
        private int GetRow(uint id)
        {
            return (int)(id - 1) / Columns;
        }

        private int GetColumn(uint id)
        {
            return (int)id - (this.GetRow(id) * Columns) - 1;
        }

        /// <summary>
        /// Scans Children in order and returns the first plate with a matching Id, or null if none
        /// matches.
        /// </summary>
        private OnePlate3D getRect(uint id)
        {
            for(int i=0;i<this.Children.Count;i++)
            {
                if(id == (this.Children[i] as OnePlate3D).Id)
                {
                    return (this.Children[i] as OnePlate3D);
                }
            }
            return null;
        }

    }
}
