/*
 * Defines a shape key as a shape type paired with a fill direction, compared by value. ShapeKeys
 * holds the four line and rectangular keys for each direction. GetShapeKey maps two flags onto one
 * of them. Because equality goes by field values, these keys work as dictionary keys, as in the
 * fill predicate table.
 */
using System;
using System.Collections.Generic;

namespace Core
{
    internal enum ShapeType
    {
        None,
        Line,
        Rectangular
    }

    internal enum FillDirection
    {
        Horizontal,
        Vertical
    }

    internal static class ShapeKeys
    {
        private static readonly ShapeKey lineHorizontal 
            = new ShapeKey(ShapeType.Line, FillDirection.Horizontal);

        private static readonly ShapeKey lineVertical 
            = new ShapeKey(ShapeType.Line, FillDirection.Vertical);

        private static readonly ShapeKey rectangularHorizontal 
            = new ShapeKey(ShapeType.Rectangular, FillDirection.Horizontal);

        private static readonly ShapeKey rectangularVertical 
            = new ShapeKey(ShapeType.Rectangular, FillDirection.Vertical);

        /// <summary>
        /// Static fields are initialized in textual order, so the four backing fields above are set
        /// before this table reads them through the properties. Moving this declaration above them
        /// would store null keys. When both flags are equal the key is a line; when they differ it
        /// is rectangular. A true second flag means horizontal.
        /// </summary>
        private static readonly Dictionary<(bool, bool), ShapeKey> ShapeTypesByKey 
            = new Dictionary<(bool, bool), ShapeKey>
        {
            {(true, true), LineHorizontal},
            {(false, false), LineVertical},
            {(false, true), RectangularHorizontal},
            {(true, false), RectangularVertical}
        };

        public static ShapeKey LineHorizontal => lineHorizontal;

        public static ShapeKey LineVertical => lineVertical;

        public static ShapeKey RectangularHorizontal => rectangularHorizontal;

        public static ShapeKey RectangularVertical => rectangularVertical;

        public static ShapeKey GetShapeKey(
            bool tf_group, 
            bool isRow)
        {
            // All four flag combinations are in the table, so this indexer lookup always finds a
            // key.
            return ShapeTypesByKey[(tf_group, isRow)];
        }
    }

    internal sealed class ShapeKey : IEquatable<ShapeKey>
    {
        private readonly ShapeType type;
        private readonly FillDirection direction;

        public ShapeKey(
            ShapeType type, 
            FillDirection direction)
        {
            this.type = type;
            this.direction = direction;
        }

        public ShapeType Type => type;
        public FillDirection Direction => direction;

        public bool Equals(ShapeKey other)
        {
            // A null argument falls through to false.
            if (other != null)
            {
                if (Type == other.Type)
                {
                    return Direction == other.Direction;
                }
            }
            return false;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            return obj is ShapeKey r && Equals(r);
        }

        public override int GetHashCode()
        {
            // Type is scaled by 397 and XORed with direction, so keys that are equal under Equals
            // always hash the same.
            return ((int) Type * 397) ^ (int) Direction;
        }
    }
}
