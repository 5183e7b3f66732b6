/*
 * Describes one report table cell as replicate values plus icon, image and color settings;
 * constructors build Reps from one string or many, and cell strikeout is derived from them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;

namespace NormeRex.Data.Report
{
	public class Cell
	{
		public Cell()
		{
		}

		public Cell( string value, bool isFlagged = false, ReplicateStyle style = null, string rowColor = null )
		{
			// The isFlagged argument becomes IsStrikeout on the one Rep this constructor creates.
			Reps = new List< Rep >() { new Rep() { Value = value, IsStrikeout = isFlagged, Style = style } };
			RowBackgroundColor = rowColor;
		}

		public Cell( IEnumerable<string> repValues )
		{
			Reps = repValues.Select( x => new Rep(x, false) ).ToList();
		}

		public bool HasSampleIcon { get; set; }

		public ShapeIconType SampleIconType { get; set; }

		public string SampleIconColor { get; set; }

		public StockImageType? StockImage { get; set; }

		public RepDataType Type { get; set; }
		
		public List<Rep> Reps { get; set; } = new List<Rep>();

		public string RowBackgroundColor { get; set; }

		public string FontColor { get; set; }

		public string CellBackgroundColor { get; set; }

		/// <summary>
		/// True only if every Rep is struck out, so an empty Reps list also yields true.
		/// </summary>
		public bool IsStrikeout => Reps.All( x => x.IsStrikeout );
	}
}
