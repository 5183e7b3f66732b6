/*
 * Turns a ColourScales value into a ColorScalesSchema whose minimum, midpoint and maximum colours
 * are looked up by name in a fixed palette. Each scale name reads left to right as min, mid and
 * max, so GreenYellowRed puts green on the lowest values. None gives three white stops.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NormeRex.Data.Xml;
using NormeRex.ReportXmlConversion.ExcelManager.Helpers;


namespace ReportExport {
	internal class ColorScaleSchemes
	{
		/// <summary>
		/// Shared read-only palette, built once. The switch below reads its entries by exact key.
		/// </summary>
		private static readonly Dictionary<string, Color> allPalletColors = new Dictionary<string, Color> {
			{ "Yellow", Color.FromArgb(254, 233, 131) },
			{ "LightGreen", Color.FromArgb(235, 230, 131) },
			{ "Green", Color.FromArgb(99, 190, 123) },
			{ "Orange", Color.FromArgb(251, 166, 118) },
			{ "Red", Color.FromArgb(248, 110, 107) },
			{ "White", Color.White },
			{ "Transparent", Color.Transparent },
		};

		public static ColorScalesSchema CreateSchema(ColourScales colorScales) {
			switch(colorScales) {
				case ColourScales.None:
					return new ColorScalesSchema {
						MinColor = allPalletColors["White"],
						MediumColor = allPalletColors["White"],
						MaxColor = allPalletColors["White"]
					};
				case ColourScales.GreenYellowRed:
					return new ColorScalesSchema {
						MinColor = allPalletColors["Green"],
						MediumColor = allPalletColors["Yellow"],
						MaxColor = allPalletColors["Red"]
					};
				case ColourScales.RedYellowGreen:
					return new ColorScalesSchema {
						MinColor = allPalletColors["Red"],
						MediumColor = allPalletColors["Yellow"],
						MaxColor = allPalletColors["Green"]
					};
				case ColourScales.GreenWhiteRed:
					return new ColorScalesSchema {
						MinColor = allPalletColors["Green"],
						MediumColor = allPalletColors["White"],
						MaxColor = allPalletColors["Red"]
					};
				case ColourScales.RedWhiteGreen:
					return new ColorScalesSchema {
						MinColor = allPalletColors["Red"],
						MediumColor = allPalletColors["White"],
						MaxColor = allPalletColors["Green"]
					};
				default:
					// Any enum value without a case, including integers cast to ColourScales, ends
					// here and throws rather than falling back to a default scale.
					throw new ArgumentOutOfRangeException("scales", colorScales, "Undefined color scales passed");
			}
		}
	}
}
