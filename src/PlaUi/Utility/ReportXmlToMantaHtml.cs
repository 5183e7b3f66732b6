/*
 * Turns report XML into one HTML string by walking the direct children of the root Report element
 * in document order. Text elements become paragraphs, GroupTable elements become bordered tables,
 * and Chart or any other element adds nothing. For each group table, the comma-separated blob info
 * is parsed into a map from numeric type to an HTML fragment, with the fragment's italic sample
 * text swapped for a placeholder. Each row's fill colour then picks a type, and the placeholder is
 * filled with that row's sample id. An unexpected shape, colour, cell style or CSV layout stops
 * the whole conversion with an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Xml.XPath;

namespace PlaUi.Utility
{
   public static class ReportXmlToMantaHtml
   {
     /// <summary>
     /// Placeholder that CreateBlobDictionary writes into each stored fragment and
     /// MakeSampleBlobAndName replaces with a real sample id.
     /// </summary>
     private const string SampleIdMacro = "SAMPLEID";
     public static string ConvertReportXmlToMantaHtml(string xml, string blobInfoCsv)
     {
       // Malformed XML throws here; if the root is not named Report, the XPath matches nothing and
       // the result is an empty string.
       XDocument xDocument = XDocument.Parse(xml);
       IEnumerable<XElement> xReportElements = xDocument.XPathSelectElements(@"/Report/*");
       StringBuilder builder = new StringBuilder();
       foreach (XElement reportElement in xReportElements)
       {
         switch (reportElement.Name.ToString())
         {
           case "Text":
             builder.Append(ConvertText(reportElement));
             break;
           case "GroupTable":
             builder.Append(ConvertGroupTableToHtml(reportElement, blobInfoCsv));
             break;
           case "Chart":
             break;
         }
       }
       return builder.ToString();
     }

     private static string ConvertText(XElement xTextElement)
     {
       string text = xTextElement.Value;
       // Every occurrence is shortened, so "values highlighted in red" becomes "values in red".
       text = text.Replace("highlighted in", "in");
       return string.Format("<p>{0}</p>",text);
     }
     
     private static string ConvertGroupTableToHtml(XElement xGroupTableElement, string blobInfoCsv)
     {
       // The CSV is parsed again for each group table, so a malformed CSV fails the whole
       // conversion at the first table.
       var blobDictionary = CreateBlobDictionary(blobInfoCsv);

       // The first header column is dropped because each row's first cell, the shape, emits no
       // cell, which keeps the headers aligned with the data cells.
       IEnumerable<XElement> headerColumns = xGroupTableElement.XPathSelectElements("Header/*").Skip(1);
       IEnumerable<string> columns = headerColumns.Select(col => col.Value.ToString());
       var htmlBuilder = new StringBuilder();
       htmlBuilder.Append(@"<table border=1 cellspacing=0 cellpadding=0 style='border-collapse:collapse; border:none;mso-border-top-alt:solid black 1.5pt;mso-border-bottom-alt:solid black 1.5pt;mso-padding-alt:0pt 5.4pt 0pt 5.4pt'>");
       htmlBuilder.Append(@"<THEAD style=""display:table-header-group"">");
       foreach (string col in columns)
       {
         htmlBuilder.AppendFormat(@"<td><b>{0}</b></td>", col);
       }      
       htmlBuilder.Append(@"</THEAD>");

       IEnumerable<XElement> rows = xGroupTableElement.XPathSelectElements("Row");
       foreach (XElement row in rows)
       {
         htmlBuilder.Append(@"<tr>");
         int colIdx = 0;
         int typeIndex = 0;
         foreach (XElement col in row.XPathSelectElements("Col"))
         {
           // Column 0 only sets typeIndex, and column 1 reads it, so the shape cell must come
           // before the sample cell in every row.
           if (colIdx == 0)
           {
             if (!col.HasElements)
             {
               throw new ArgumentException("Report XML does not contain Shape Fill Colour");
             }
             var fillColour = col.XPathSelectElement("Shape").Attribute("FillColour").Value;
             // For example, FillColour Red gives type 2, which must be a key in the blob CSV or
             // the lookup in the next cell throws KeyNotFoundException.
             typeIndex = ConvertFillColourToTypeIndex(fillColour);
           }
           else if (colIdx == 1)
           {
             htmlBuilder.AppendFormat(@"<td>{0}</td>", MakeSampleBlobAndName(blobDictionary[typeIndex], col.Value));
           }
           else
           {
             var styles = new StringBuilder();
             if (col.HasAttributes)
             {
               var backColour = GetAttributeOrNull(col, "BackColour");
               var foreColour = GetAttributeOrNull(col, "ForeColour");
               // A cell may carry a foreground or a background colour, but not both.
               if (backColour != null && foreColour != null)
               {
                 throw new NotSupportedException();
               }
               if (foreColour != null)
               {
                 styles.AppendFormat(@" style=""color:{0}""", foreColour);
               }
               if (backColour != null)
               {
                 styles.AppendFormat(@" style=""background-color:{0}""", backColour);
               }
             }             
             var value = col.Value.ToString();
             // The style attribute is placed before the value, giving, for example, <td
             // style="color:Red">12</td>, or a bare <td> when the cell has no colour.
             htmlBuilder.AppendFormat(@"<td{1}>{0}</td>", value,styles.ToString());
           }
           colIdx++;
         }
         htmlBuilder.Append(@"</tr>");
       }
       htmlBuilder.Append(@"</table>");
       string html = htmlBuilder.ToString();

       return html;
     }

     private static string MakeSampleBlobAndName(string blobHtml, string sampleId)
     {
         return blobHtml.Replace(SampleIdMacro, sampleId);
     }

     /// <summary>
     /// Only Red and Lime are recognised, mapping to types 2 and 5; any other name throws.
     /// </summary>
     private static int ConvertFillColourToTypeIndex(string fillColour)
     {
       switch (fillColour)
       {
         case "Red":
           return 2;
         case "Lime":
           return 5;
       }
       throw new NotSupportedException();
     }

     private static Dictionary<int, string> CreateBlobDictionary(string blobInfoCsv)
     {
       // The pieces alternate between type number and HTML, so an odd count means a broken pair,
       // and blob HTML can never contain a comma.
       string[] strings = blobInfoCsv.Split(new[]{','}, StringSplitOptions.RemoveEmptyEntries);
       if (strings.Count()%2 !=0)
       {
         throw new ArgumentException("BlobInfoCSV is malformed");
       }
       var dict = new Dictionary<int, string>();
       for (int i = 0; i < strings.Count(); i+=2)
       {
         // A non-numeric type throws FormatException, and Add below throws on a repeated type.
         var iBlobType = int.Parse(strings[i]);
         var blobValue = strings[i + 1];
         // The greedy match spans from the first <i> to the last </i>, and every copy of that text
         // is replaced, so "2,<i>S1</i>" stores 2 as "<i>SAMPLEID</i>".
         var m = Regex.Match(blobValue, @"<i>(.*)</i>", RegexOptions.IgnoreCase);
         if (!m.Success)
         {
           throw new ArgumentException("BlobInfoCSV is malformed");
         }
         var sample = m.Groups[1].Value;
         blobValue = blobValue.Replace(sample, SampleIdMacro);
         dict.Add(iBlobType, blobValue);
       }
       return dict;
     }

     private static string GetAttributeOrNull(XElement col, string attributeName)
     {
       var attrib = col.Attribute(attributeName);
       if (attrib==null) return null;
       return attrib.Value.ToString(); 
     }


    public static string ExtractChartImageSrc(string html)
    {
      // Finds the first img tag and captures its double-quoted src value, whatever attributes
      // surround it.
      var m = Regex.Match(html, @"<img\s+[^>]*src=""([^""]*)""[^>]*>", RegexOptions.IgnoreCase);
      if (m.Groups.Count < 2)
      {
        throw  new ArgumentException("BlobInfoCSV is malformed");
      }
      return m.Groups[1].ToString();
    }
   }
}
