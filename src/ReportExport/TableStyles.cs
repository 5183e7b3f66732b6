/*
 * Supplies ready-made CSS for report tables, one stylesheet per StyleTemplate value, scoped to a
 * single table by its id. Each stylesheet is written against the literal selector
 * "#TableIdTemplate", and GetStyleCss swaps in the real id. As a result the rules apply only to
 * the table whose id attribute matches. The class returns plain CSS text and writes nothing to a
 * page itself.
 */
namespace ReportExport {
	using NormeRex.Data.Xml;
	using System.Collections.Generic;
	
	internal static class TableStyles {
		/// <summary>
		/// This text must match the placeholder written inside every stylesheet. Replace is ordinal
		/// and case-sensitive, so changing it here or in one entry leaves "#TableIdTemplate"
		/// unreplaced in that CSS. Every occurrence is replaced, which is how each selector in a
		/// stylesheet receives the id.
		/// </summary>
		private static string TemplatePlaceholder = "TableIdTemplate";
		
		/// <summary>
		/// Keys are StyleTemplate values, and a value with no entry here makes the indexer in
		/// GetStyleCss throw KeyNotFoundException. Simple gives grey header cells and 1px grey
		/// borders on every cell. Style01 to Style10 all use a 12px Lucida Sans Unicode font and
		/// differ in borders, padding, backgrounds and hover colours. For example, Style07 shades
		/// even rows through nth-child(even), and Style10 uppercases header text. Quotes around
		/// font names are doubled because the strings are verbatim literals.
		/// </summary>
		private static readonly Dictionary<StyleTemplate, string> Styles = new Dictionary<StyleTemplate, string>()
		{
			{ StyleTemplate.Simple, @"#TableIdTemplate th{background-color: #E0E0E0}#TableIdTemplate {border: 1px solid #808080;border-collapse: collapse;} #TableIdTemplate th, #TableIdTemplate td {border: 1px solid #808080;} #TableIdTemplate th, #TableIdTemplate td{padding: 4px;}" },
			{ StyleTemplate.Style01, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;background:#fff;border-collapse:collapse;text-align:left;margin:20px;} #TableIdTemplate th{font-size:14px;font-weight:normal;color:#039;border-bottom:2px solid #6678b1;padding:10px 8px;}#TableIdTemplate td{color:#669;padding:6px 8px 0;}#TableIdTemplate tr:hover td{color:#009;}" },
			{ StyleTemplate.Style02, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;background:#fff;border-collapse:collapse;text-align:left;margin:20px;}#TableIdTemplate th{font-size:14px;font-weight:normal;color:#039;border-bottom:2px solid #6678b1;padding:10px 8px;}#TableIdTemplate td{border-bottom:1px solid #ccc;color:#669;padding:6px 8px;}#TableIdTemplate tr:hover td{color:#009;}" },
			{ StyleTemplate.Style03, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;margin:20px;}#TableIdTemplate th{font-size:14px;font-weight:normal;color:#039;padding:12px 15px;}#TableIdTemplate td{color:#669;border-top:1px solid #e8edff;padding:8px 12px;}#TableIdTemplate tr:hover{color:#339;background:#eff2ff;}" },
			{ StyleTemplate.Style04, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;margin:30px 30px 30px 15px;}#TableIdTemplate th{font-weight:normal;font-size:14px;border-bottom:2px solid #6678b1;border-right:30px solid #fff;border-left:30px solid #fff;color:#039;padding:8px 2px;}#TableIdTemplate td{border-right:30px solid #fff;border-left:30px solid #fff;color:#669;padding:12px 2px 0;}" },
			{ StyleTemplate.Style05, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;margin:20px;}#TableIdTemplate th{font-size:13px;font-weight:normal;background:#b9c9fe;border-top:4px solid #aabcfe;border-bottom:1px solid #fff;color:#039;padding:8px;}#TableIdTemplate td{background:#e8edff;border-bottom:1px solid #fff;color:#669;border-top:1px solid transparent;padding:8px;}#TableIdTemplate tr:hover td{background:#d0dafd;color:#339;}" },
			{ StyleTemplate.Style06, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:center;border-collapse:collapse;border-top:7px solid #9baff1;border-bottom:7px solid #9baff1;margin:20px;}#TableIdTemplate th{font-size:13px;font-weight:normal;background:#e8edff;border-right:1px solid #9baff1;border-left:1px solid #9baff1;color:#039;padding:8px;}#TableIdTemplate td{background:#e8edff;border-right:1px solid #aabcfe;border-left:1px solid #aabcfe;color:#669;padding:8px;}" },
			{ StyleTemplate.Style07, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;margin:20px;}#TableIdTemplate th{font-size:14px;font-weight:normal;color:#039;padding:10px 8px;}#TableIdTemplate td{color:#669;padding:8px;}#TableIdTemplate tr:nth-child(even){background:#e8edff;}" },
			{ StyleTemplate.Style08, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;border:1px solid #69c;margin:20px;}#TableIdTemplate th{font-weight:normal;font-size:14px;color:#039;border-bottom:1px dashed #69c;padding:12px 17px;}#TableIdTemplate td{color:#669;padding:7px 17px;}#TableIdTemplate tbody tr:hover td{color:#339;background:#d0dafd;}" },
			{ StyleTemplate.Style09, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;border:1px solid #69c;margin:20px;}#TableIdTemplate th{font-weight:normal;font-size:14px;color:#039;padding:15px 10px 10px;}#TableIdTemplate tbody{background:#e8edff;}#TableIdTemplate td{color:#669;border-top:1px dashed #fff;padding:10px;}#TableIdTemplate tbody tr:hover td{color:#339;background:#d0dafd;}" },
			{ StyleTemplate.Style10, @"#TableIdTemplate{font-family:""Lucida Sans Unicode"", ""Lucida Grande"", Sans-Serif;font-size:12px;text-align:left;border-collapse:collapse;border:1px solid #6cf;margin:20px;}#TableIdTemplate th{font-weight:normal;font-size:13px;color:#039;text-transform:uppercase;border-right:1px solid #0865c2;border-top:1px solid #0865c2;border-left:1px solid #0865c2;border-bottom:1px solid #fff;padding:20px;}#TableIdTemplate td{color:#669;border-right:1px dashed #6cf;padding:10px 20px;}" }
		};

		/// <summary>
		/// For tableId "results", "#TableIdTemplate th{...}" becomes "#results th{...}". The id is
		/// inserted as is, so it has to form a valid CSS id selector and match the table element's
		/// id exactly. A null or empty tableId removes the placeholder and leaves bare "#"
		/// selectors.
		/// </summary>
		internal static string GetStyleCss(StyleTemplate template, string tableId) {
			return Styles[template].Replace(TemplatePlaceholder, tableId);
		}
	}
}
