/*
 * Models one replicate in a report cell: a single text Value or, through CreateXYRep, a list of
 * x/y points, plus strikeout, labeling, style and width settings.
 */
using System.Collections.Generic;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	public class Rep
	{
		public Rep()
		{
		}

		public Rep( string value, bool isStrikeout ) : this()
		{
			Value = value;
			IsStrikeout = isStrikeout;
		}

		public Rep( string value, bool isStrikeout, bool isLabeled ) : this( value, isStrikeout )
		{
			IsLabeled = isLabeled;
		}

		/// <summary>
		/// Immutable x/y pair kept as text; hasValue defaults to true, so callers pass false for a
		/// point without a value.
		/// </summary>
		public class Point
        {
			private readonly string x;
			private readonly string y;
			private readonly bool isPointFlagged;
			private readonly bool hasValue;

			public Point( string x, string y, bool isFlagged, bool hasValue = true )
            {
				this.x = x;
				this.y = y;
				this.isPointFlagged = isFlagged;
				this.hasValue = hasValue;
            }

			public string X => x;
            public string Y => y;
			public bool IsPointFlagged => isPointFlagged;
			public bool HasValue => hasValue;
		}

		public StockImageType? StockImage { get; set; }

		public ReplicateStyle Style { get; set; } = new ReplicateStyle();

		public bool IsStrikeout { get; set; }

		public bool IsLabeled { get; set; }

		public int? PositionWidth { get; set; }

        public bool RepSeparator { get; private set; }

		/// <summary>
		/// Defaults to empty text, so replicates built by CreateXYRep carry an empty Value.
		/// </summary>
		public string Value { get; set; } = "";

		public List<Point> Points { get; private set; } = new List<Point>();

		/// <summary>
		/// Copies xyData into a new list; within the class, RepSeparator is set only here.
		/// </summary>
		public static Rep CreateXYRep( IEnumerable<Point> xyData, bool isStrikeout, bool repSeparator = false )
        {
			return new Rep() { Points = new List<Point>(xyData), IsStrikeout = isStrikeout, RepSeparator= repSeparator };
        }
	}
}
