/*
 * Converts between colour text and WPF Color values. GetColorNameFromHex looks a string up in two
 * parallel lists. The lists are built lazily from BatchSettings.StringTable on first use. It
 * returns the entry at the same index in the name list, or a lower-cased copy of the input when
 * nothing matches. GetColorFromName turns text into a Color: it reads four hex byte pairs itself
 * when the string matches a pattern taken from the string table, and otherwise defers to WPF's
 * ColorConverter. CanParse runs the same two tests without building a result. Both lists are
 * static and shared by every caller, and once filled they are never rebuilt.
 */
using System;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Collections.Generic;
 
namespace MiraVia.Helpers{
	/// <summary>
	/// Every member is static, and the only state is the two lists below, so all callers share the
	/// same lookup data after the first name lookup.
	/// </summary>
	public static class ColourTransformer 
	{
		
		/// <summary>
		/// Lookup keys for GetColorNameFromHex, null until PopulateHexvalues first runs. Entry i
		/// pairs with entry i of colorNames, so the order of the Add calls in the two populate
		/// methods must stay aligned.
		/// </summary>
		private static System.Collections.Generic.List<string> hexValues;
		/// <summary>
		/// Results for GetColorNameFromHex, indexed in step with hexValues, null until
		/// PopulateColorNames first runs.
		/// </summary>
		private static System.Collections.Generic.List<string> colorNames;
		
		/// <summary>
		/// On an exact match in hexValues, returns the paired name. Otherwise returns the input
		/// lower-cased, with '#' characters stripped from either end when it starts with one.
		/// Example: an unmatched "#FFAA00" comes back as "ffaa00", and an unmatched "Teal" as
		/// "teal".
		/// </summary>
		public static string GetColorNameFromHex(string hexName) 
		{
			// Each list is built behind its own null check, so the first call pays for both rounds
			// of string-table reads and later calls reuse the cached lists.
			if (hexValues == null) PopulateHexvalues();
			if (colorNames == null) PopulateColorNames();
			// Contains and IndexOf scan the list linearly using the default string equality, which
			// is ordinal, so keys that differ only in letter case do not match. IndexOf returns
			// the first matching position, so when two entries hold equal text the earlier one
			// wins.
			if
				(hexValues.Contains(hexName)) { 
				return colorNames[hexValues.IndexOf(hexName)];
			} else if
				(hexName.Length > 0 && hexName[0] == '#')	{
				// Trim removes every leading and trailing '#', not just the first, so "##Ab#"
				// becomes "ab". Lower-casing with the invariant culture gives the same result on
				// every machine locale.
				return hexName.Trim('#').ToLower(System.Globalization.CultureInfo.InvariantCulture);
			}
			else return hexName.ToLower(System.Globalization.CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Builds a Color from text. Strings accepted by IsHex6String are decoded here pair by
		/// pair; anything else goes to ColorConverter, which throws when it cannot read the text.
		/// Callers that need a check without an exception can call CanParse first.
		/// </summary>
		public static Color GetColorFromName(string colorName) 
		{
			var color = default(Color);
			// This branch reads characters 0 to 7, so it relies on a matched string having at
			// least eight characters; the first pair is alpha, not red.
			if (IsHex6String(colorName)) 
			{
				// Example: "80FF0000" gives alpha 0x80 = 128, red 255, green 0 and blue 0, which
				// is a half-transparent red.
				var alpha = GetByteFromHex(colorName, 0, 1);
				var r = GetByteFromHex(colorName, 2, 3);
				var g = GetByteFromHex(colorName, 4, 5);
				var b = GetByteFromHex(colorName, 6, 7);
				// FromArgb takes alpha first, matching the order in which the pairs are read
				// above.
				color = System.Windows.Media.Color.FromArgb(alpha, r, g, b);
			} else	{
				// ConvertFrom returns object, hence the cast. The default(Color) set above is
				// always replaced by one of the two branches.
				color = (Color)new ColorConverter().ConvertFrom(colorName);
			}
			return color;
		}
		/// <summary>
		/// Follows the same two paths as GetColorFromName and reports whether the text would be
		/// accepted, discarding any converted value.
		/// </summary>
		public static bool CanParse(string colorName) 
		{
			// A pattern match returns true at once without parsing the byte pairs, so for that
			// branch the answer rests on the pattern alone.
			if (IsHex6String(colorName)) return true;
			// IsHex6String runs before this try, so a null argument throws ArgumentNullException
			// from Regex.IsMatch rather than returning false.
			try	{		
				new ColorConverter().ConvertFrom(colorName);
				return true;
			} catch (System.NotSupportedException) {
				return false;
			}
			catch {
				return false;
			}
		}
		
		/// <summary>
		/// Joins the characters at fromPos and toPos into a two-character string and parses it as
		/// hexadecimal. Two hex digits span 00 to FF, so the value always fits a byte. A non-hex
		/// character throws FormatException, and a position past the end throws
		/// IndexOutOfRangeException.
		/// </summary>
		private static byte GetByteFromHex(string hexString, int fromPos, int toPos) 
		{
			var a1 = hexString[fromPos].ToString(CultureInfo.InvariantCulture);
			var a2 = hexString[toPos].ToString(CultureInfo.InvariantCulture);
			var hex = a1 + a2;
			// Example: the characters '7' and 'F' give "7F", parsed as 127. The invariant culture
			// keeps the parse independent of the current locale.
			return byte.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		}
		/// <summary>
		/// Tests the string against a pattern read from the string table under key 1381. A new
		/// Regex object is built on every call, including each call from CanParse and
		/// GetColorFromName.
		/// </summary>
		private static bool IsHex6String(string hexString) 
		{
			var reg = new Regex(BatchSettings.StringTable.ReadPackedString(1381));
			return reg.IsMatch(hexString);
		}
		
		
		/// <summary>
		/// Reads 141 keys from the string table in a fixed order, one per Add. Position in this
		/// list is the only link to the matching name in colorNames.
		/// </summary>
		private static void PopulateHexvalues() 
		{
			// 140 is only the starting capacity; the list grows to hold all 141 entries.
			var list = new System.Collections.Generic.List<string>(140);
			list.Add(BatchSettings.StringTable.ReadPackedString(1410));
			list.Add(BatchSettings.StringTable.ReadPackedString(1429));
			list.Add(BatchSettings.StringTable.ReadPackedString(1448));
			list.Add(BatchSettings.StringTable.ReadPackedString(1467));
			list.Add(BatchSettings.StringTable.ReadPackedString(1486));
			list.Add(BatchSettings.StringTable.ReadPackedString(1505));
			list.Add(BatchSettings.StringTable.ReadPackedString(1524));
			list.Add(BatchSettings.StringTable.ReadPackedString(1543));
			list.Add(BatchSettings.StringTable.ReadPackedString(1562));
			list.Add(BatchSettings.StringTable.ReadPackedString(1581));
			list.Add(BatchSettings.StringTable.ReadPackedString(1600));
			list.Add(BatchSettings.StringTable.ReadPackedString(1619));
			list.Add(BatchSettings.StringTable.ReadPackedString(1638));
			list.Add(BatchSettings.StringTable.ReadPackedString(1657));
			list.Add(BatchSettings.StringTable.ReadPackedString(1676));
			list.Add(BatchSettings.StringTable.ReadPackedString(1695));
			list.Add(BatchSettings.StringTable.ReadPackedString(1714));
			list.Add(BatchSettings.StringTable.ReadPackedString(1733));
			list.Add(BatchSettings.StringTable.ReadPackedString(1752));
			list.Add(BatchSettings.StringTable.ReadPackedString(1771));
			// Key 1448 is read again here, so the 21st entry holds the same text as the 3rd.
			// Because IndexOf finds the 3rd first, only the name at position 3 is returned for
			// that text.
			list.Add(BatchSettings.StringTable.ReadPackedString(1448));
			list.Add(BatchSettings.StringTable.ReadPackedString(1790));
			list.Add(BatchSettings.StringTable.ReadPackedString(1809));
			list.Add(BatchSettings.StringTable.ReadPackedString(1828));
			list.Add(BatchSettings.StringTable.ReadPackedString(1847));
			list.Add(BatchSettings.StringTable.ReadPackedString(1866));
			list.Add(BatchSettings.StringTable.ReadPackedString(1885));
			list.Add(BatchSettings.StringTable.ReadPackedString(1904));
			list.Add(BatchSettings.StringTable.ReadPackedString(1923));
			list.Add(BatchSettings.StringTable.ReadPackedString(1942));
			list.Add(BatchSettings.StringTable.ReadPackedString(1961));
			list.Add(BatchSettings.StringTable.ReadPackedString(1980));
			list.Add(BatchSettings.StringTable.ReadPackedString(1999));
			list.Add(BatchSettings.StringTable.ReadPackedString(2018));
			list.Add(BatchSettings.StringTable.ReadPackedString(2037));
			list.Add(BatchSettings.StringTable.ReadPackedString(2056));
			list.Add(BatchSettings.StringTable.ReadPackedString(2075));
			list.Add(BatchSettings.StringTable.ReadPackedString(2094));
			list.Add(BatchSettings.StringTable.ReadPackedString(2113));
			list.Add(BatchSettings.StringTable.ReadPackedString(2132));
			list.Add(BatchSettings.StringTable.ReadPackedString(2151));
			list.Add(BatchSettings.StringTable.ReadPackedString(2170));
			list.Add(BatchSettings.StringTable.ReadPackedString(2189));
			list.Add(BatchSettings.StringTable.ReadPackedString(2208));
			list.Add(BatchSettings.StringTable.ReadPackedString(2227));
			list.Add(BatchSettings.StringTable.ReadPackedString(2246));
			list.Add(BatchSettings.StringTable.ReadPackedString(2265));
			list.Add(BatchSettings.StringTable.ReadPackedString(2284));
			list.Add(BatchSettings.StringTable.ReadPackedString(2303));
			list.Add(BatchSettings.StringTable.ReadPackedString(2322));
			list.Add(BatchSettings.StringTable.ReadPackedString(2341));
			list.Add(BatchSettings.StringTable.ReadPackedString(2360));
			list.Add(BatchSettings.StringTable.ReadPackedString(2379));
			list.Add(BatchSettings.StringTable.ReadPackedString(2398));
			list.Add(BatchSettings.StringTable.ReadPackedString(2417));
			list.Add(BatchSettings.StringTable.ReadPackedString(2436));
			list.Add(BatchSettings.StringTable.ReadPackedString(2455));
			list.Add(BatchSettings.StringTable.ReadPackedString(2474));
			list.Add(BatchSettings.StringTable.ReadPackedString(2493));
			list.Add(BatchSettings.StringTable.ReadPackedString(2512));
			list.Add(BatchSettings.StringTable.ReadPackedString(2531));
			list.Add(BatchSettings.StringTable.ReadPackedString(2550));
			list.Add(BatchSettings.StringTable.ReadPackedString(2569));
			list.Add(BatchSettings.StringTable.ReadPackedString(2588));
			list.Add(BatchSettings.StringTable.ReadPackedString(2607));
			list.Add(BatchSettings.StringTable.ReadPackedString(2626));
			list.Add(BatchSettings.StringTable.ReadPackedString(2645));
			list.Add(BatchSettings.StringTable.ReadPackedString(2664));
			list.Add(BatchSettings.StringTable.ReadPackedString(2683));
			list.Add(BatchSettings.StringTable.ReadPackedString(2702));
			list.Add(BatchSettings.StringTable.ReadPackedString(2721));
			list.Add(BatchSettings.StringTable.ReadPackedString(2740));
			list.Add(BatchSettings.StringTable.ReadPackedString(2759));
			list.Add(BatchSettings.StringTable.ReadPackedString(2778));
			list.Add(BatchSettings.StringTable.ReadPackedString(2797));
			list.Add(BatchSettings.StringTable.ReadPackedString(2816));
			list.Add(BatchSettings.StringTable.ReadPackedString(2835));
			list.Add(BatchSettings.StringTable.ReadPackedString(2854));
			list.Add(BatchSettings.StringTable.ReadPackedString(2873));
			// Key 2246 is read again here, so the 80th entry repeats the 46th. Lookups for that
			// text return the name at position 46.
			list.Add(BatchSettings.StringTable.ReadPackedString(2246));
			list.Add(BatchSettings.StringTable.ReadPackedString(2892));
			list.Add(BatchSettings.StringTable.ReadPackedString(2911));
			list.Add(BatchSettings.StringTable.ReadPackedString(2930));
			list.Add(BatchSettings.StringTable.ReadPackedString(2949));
			list.Add(BatchSettings.StringTable.ReadPackedString(2968));
			list.Add(BatchSettings.StringTable.ReadPackedString(2987));
			list.Add(BatchSettings.StringTable.ReadPackedString(3006));
			list.Add(BatchSettings.StringTable.ReadPackedString(3025));
			list.Add(BatchSettings.StringTable.ReadPackedString(3044));
			list.Add(BatchSettings.StringTable.ReadPackedString(3063));
			list.Add(BatchSettings.StringTable.ReadPackedString(3082));
			list.Add(BatchSettings.StringTable.ReadPackedString(3101));
			list.Add(BatchSettings.StringTable.ReadPackedString(3120));
			list.Add(BatchSettings.StringTable.ReadPackedString(3139));
			list.Add(BatchSettings.StringTable.ReadPackedString(3158));
			list.Add(BatchSettings.StringTable.ReadPackedString(3177));
			list.Add(BatchSettings.StringTable.ReadPackedString(3196));
			list.Add(BatchSettings.StringTable.ReadPackedString(3215));
			list.Add(BatchSettings.StringTable.ReadPackedString(3234));
			list.Add(BatchSettings.StringTable.ReadPackedString(3253));
			list.Add(BatchSettings.StringTable.ReadPackedString(3272));
			list.Add(BatchSettings.StringTable.ReadPackedString(3291));
			list.Add(BatchSettings.StringTable.ReadPackedString(3310));
			list.Add(BatchSettings.StringTable.ReadPackedString(3329));
			list.Add(BatchSettings.StringTable.ReadPackedString(3348));
			list.Add(BatchSettings.StringTable.ReadPackedString(3367));
			list.Add(BatchSettings.StringTable.ReadPackedString(3386));
			list.Add(BatchSettings.StringTable.ReadPackedString(3405));
			list.Add(BatchSettings.StringTable.ReadPackedString(3424));
			list.Add(BatchSettings.StringTable.ReadPackedString(3443));
			list.Add(BatchSettings.StringTable.ReadPackedString(3462));
			list.Add(BatchSettings.StringTable.ReadPackedString(3481));
			list.Add(BatchSettings.StringTable.ReadPackedString(3500));
			list.Add(BatchSettings.StringTable.ReadPackedString(3519));
			list.Add(BatchSettings.StringTable.ReadPackedString(3538));
			list.Add(BatchSettings.StringTable.ReadPackedString(3557));
			list.Add(BatchSettings.StringTable.ReadPackedString(3576));
			list.Add(BatchSettings.StringTable.ReadPackedString(3595));
			list.Add(BatchSettings.StringTable.ReadPackedString(3614));
			list.Add(BatchSettings.StringTable.ReadPackedString(3633));
			list.Add(BatchSettings.StringTable.ReadPackedString(3652));
			list.Add(BatchSettings.StringTable.ReadPackedString(3671));
			list.Add(BatchSettings.StringTable.ReadPackedString(3690));
			list.Add(BatchSettings.StringTable.ReadPackedString(3709));
			list.Add(BatchSettings.StringTable.ReadPackedString(3728));
			list.Add(BatchSettings.StringTable.ReadPackedString(3747));
			list.Add(BatchSettings.StringTable.ReadPackedString(3766));
			list.Add(BatchSettings.StringTable.ReadPackedString(3785));
			list.Add(BatchSettings.StringTable.ReadPackedString(3804));
			list.Add(BatchSettings.StringTable.ReadPackedString(3823));
			list.Add(BatchSettings.StringTable.ReadPackedString(3842));
			list.Add(BatchSettings.StringTable.ReadPackedString(3861));
			list.Add(BatchSettings.StringTable.ReadPackedString(3880));
			list.Add(BatchSettings.StringTable.ReadPackedString(3899));
			list.Add(BatchSettings.StringTable.ReadPackedString(3918));
			list.Add(BatchSettings.StringTable.ReadPackedString(3937));
			list.Add(BatchSettings.StringTable.ReadPackedString(3956));
			list.Add(BatchSettings.StringTable.ReadPackedString(3975));
			list.Add(BatchSettings.StringTable.ReadPackedString(3994));
			list.Add(BatchSettings.StringTable.ReadPackedString(4013));
			list.Add(BatchSettings.StringTable.ReadPackedString(4032));
			// The field is assigned only after every entry has been added, so a finished call
			// never leaves it holding a partly filled list.
			hexValues = list;
		}
		
		/// <summary>
		/// Reads 141 names in the same positional order as PopulateHexvalues. Inserting, removing
		/// or reordering an entry here without the same change there shifts every later pairing.
		/// </summary>
		private static void PopulateColorNames() 
		{
			// Same starting capacity of 140 as the key list, which also grows to 141.
			var list = new System.Collections.Generic.List<string>(140);
			list.Add(BatchSettings.StringTable.ReadPackedString(4051));
			list.Add(BatchSettings.StringTable.ReadPackedString(4070));
			list.Add(BatchSettings.StringTable.ReadPackedString(4095));
			list.Add(BatchSettings.StringTable.ReadPackedString(4104));
			list.Add(BatchSettings.StringTable.ReadPackedString(4125));
			list.Add(BatchSettings.StringTable.ReadPackedString(4136));
			list.Add(BatchSettings.StringTable.ReadPackedString(4147));
			list.Add(BatchSettings.StringTable.ReadPackedString(4160));
			list.Add(BatchSettings.StringTable.ReadPackedString(4171));
			list.Add(BatchSettings.StringTable.ReadPackedString(4200));
			list.Add(BatchSettings.StringTable.ReadPackedString(4209));
			list.Add(BatchSettings.StringTable.ReadPackedString(4230));
			list.Add(BatchSettings.StringTable.ReadPackedString(4241));
			list.Add(BatchSettings.StringTable.ReadPackedString(4260));
			list.Add(BatchSettings.StringTable.ReadPackedString(4279));
			list.Add(BatchSettings.StringTable.ReadPackedString(4300));
			list.Add(BatchSettings.StringTable.ReadPackedString(4319));
			list.Add(BatchSettings.StringTable.ReadPackedString(4330));
			list.Add(BatchSettings.StringTable.ReadPackedString(4359));
			list.Add(BatchSettings.StringTable.ReadPackedString(4376));
			list.Add(BatchSettings.StringTable.ReadPackedString(4391));
			list.Add(BatchSettings.StringTable.ReadPackedString(4400));
			list.Add(BatchSettings.StringTable.ReadPackedString(4417));
			list.Add(BatchSettings.StringTable.ReadPackedString(4434));
			list.Add(BatchSettings.StringTable.ReadPackedString(4461));
			list.Add(BatchSettings.StringTable.ReadPackedString(4478));
			list.Add(BatchSettings.StringTable.ReadPackedString(4497));
			list.Add(BatchSettings.StringTable.ReadPackedString(4516));
			list.Add(BatchSettings.StringTable.ReadPackedString(4539));
			list.Add(BatchSettings.StringTable.ReadPackedString(4568));
			list.Add(BatchSettings.StringTable.ReadPackedString(4589));
			list.Add(BatchSettings.StringTable.ReadPackedString(4610));
			list.Add(BatchSettings.StringTable.ReadPackedString(4625));
			list.Add(BatchSettings.StringTable.ReadPackedString(4646));
			list.Add(BatchSettings.StringTable.ReadPackedString(4671));
			list.Add(BatchSettings.StringTable.ReadPackedString(4698));
			list.Add(BatchSettings.StringTable.ReadPackedString(4725));
			list.Add(BatchSettings.StringTable.ReadPackedString(4752));
			list.Add(BatchSettings.StringTable.ReadPackedString(4773));
			list.Add(BatchSettings.StringTable.ReadPackedString(4790));
			list.Add(BatchSettings.StringTable.ReadPackedString(4813));
			list.Add(BatchSettings.StringTable.ReadPackedString(4828));
			list.Add(BatchSettings.StringTable.ReadPackedString(4849));
			list.Add(BatchSettings.StringTable.ReadPackedString(4868));
			list.Add(BatchSettings.StringTable.ReadPackedString(4891));
			list.Add(BatchSettings.StringTable.ReadPackedString(4914));
			list.Add(BatchSettings.StringTable.ReadPackedString(4929));
			list.Add(BatchSettings.StringTable.ReadPackedString(4948));
			list.Add(BatchSettings.StringTable.ReadPackedString(4969));
			list.Add(BatchSettings.StringTable.ReadPackedString(4978));
			list.Add(BatchSettings.StringTable.ReadPackedString(4997));
			list.Add(BatchSettings.StringTable.ReadPackedString(5006));
			list.Add(BatchSettings.StringTable.ReadPackedString(5017));
			list.Add(BatchSettings.StringTable.ReadPackedString(5040));
			list.Add(BatchSettings.StringTable.ReadPackedString(5057));
			list.Add(BatchSettings.StringTable.ReadPackedString(5072));
			list.Add(BatchSettings.StringTable.ReadPackedString(5091));
			list.Add(BatchSettings.StringTable.ReadPackedString(5104));
			list.Add(BatchSettings.StringTable.ReadPackedString(5115));
			list.Add(BatchSettings.StringTable.ReadPackedString(5126));
			list.Add(BatchSettings.StringTable.ReadPackedString(5143));
			list.Add(BatchSettings.StringTable.ReadPackedString(5170));
			list.Add(BatchSettings.StringTable.ReadPackedString(5189));
			list.Add(BatchSettings.StringTable.ReadPackedString(5214));
			list.Add(BatchSettings.StringTable.ReadPackedString(5233));
			list.Add(BatchSettings.StringTable.ReadPackedString(5254));
			list.Add(BatchSettings.StringTable.ReadPackedString(5273));
			list.Add(BatchSettings.StringTable.ReadPackedString(5314));
			list.Add(BatchSettings.StringTable.ReadPackedString(5335));
			list.Add(BatchSettings.StringTable.ReadPackedString(5354));
			list.Add(BatchSettings.StringTable.ReadPackedString(5373));
			list.Add(BatchSettings.StringTable.ReadPackedString(5396));
			list.Add(BatchSettings.StringTable.ReadPackedString(5423));
			list.Add(BatchSettings.StringTable.ReadPackedString(5448));
			list.Add(BatchSettings.StringTable.ReadPackedString(5477));
			list.Add(BatchSettings.StringTable.ReadPackedString(5506));
			list.Add(BatchSettings.StringTable.ReadPackedString(5529));
			list.Add(BatchSettings.StringTable.ReadPackedString(5538));
			list.Add(BatchSettings.StringTable.ReadPackedString(5557));
			list.Add(BatchSettings.StringTable.ReadPackedString(5568));
			list.Add(BatchSettings.StringTable.ReadPackedString(5583));
			list.Add(BatchSettings.StringTable.ReadPackedString(5596));
			list.Add(BatchSettings.StringTable.ReadPackedString(5629));
			list.Add(BatchSettings.StringTable.ReadPackedString(5650));
			list.Add(BatchSettings.StringTable.ReadPackedString(5675));
			list.Add(BatchSettings.StringTable.ReadPackedString(5700));
			list.Add(BatchSettings.StringTable.ReadPackedString(5729));
			list.Add(BatchSettings.StringTable.ReadPackedString(5760));
			list.Add(BatchSettings.StringTable.ReadPackedString(5795));
			list.Add(BatchSettings.StringTable.ReadPackedString(5826));
			list.Add(BatchSettings.StringTable.ReadPackedString(5857));
			list.Add(BatchSettings.StringTable.ReadPackedString(5882));
			list.Add(BatchSettings.StringTable.ReadPackedString(5901));
			list.Add(BatchSettings.StringTable.ReadPackedString(5920));
			list.Add(BatchSettings.StringTable.ReadPackedString(5937));
			list.Add(BatchSettings.StringTable.ReadPackedString(5960));
			list.Add(BatchSettings.StringTable.ReadPackedString(5969));
			list.Add(BatchSettings.StringTable.ReadPackedString(5984));
			list.Add(BatchSettings.StringTable.ReadPackedString(5995));
			list.Add(BatchSettings.StringTable.ReadPackedString(6014));
			list.Add(BatchSettings.StringTable.ReadPackedString(6027));
			list.Add(BatchSettings.StringTable.ReadPackedString(6046));
			list.Add(BatchSettings.StringTable.ReadPackedString(6059));
			list.Add(BatchSettings.StringTable.ReadPackedString(6086));
			list.Add(BatchSettings.StringTable.ReadPackedString(6105));
			list.Add(BatchSettings.StringTable.ReadPackedString(6132));
			list.Add(BatchSettings.StringTable.ReadPackedString(6159));
			list.Add(BatchSettings.StringTable.ReadPackedString(6180));
			list.Add(BatchSettings.StringTable.ReadPackedString(6199));
			list.Add(BatchSettings.StringTable.ReadPackedString(6208));
			list.Add(BatchSettings.StringTable.ReadPackedString(6217));
			list.Add(BatchSettings.StringTable.ReadPackedString(6226));
			list.Add(BatchSettings.StringTable.ReadPackedString(6247));
			list.Add(BatchSettings.StringTable.ReadPackedString(6260));
			list.Add(BatchSettings.StringTable.ReadPackedString(6267));
			list.Add(BatchSettings.StringTable.ReadPackedString(6286));
			list.Add(BatchSettings.StringTable.ReadPackedString(6305));
			list.Add(BatchSettings.StringTable.ReadPackedString(6328));
			list.Add(BatchSettings.StringTable.ReadPackedString(6341));
			list.Add(BatchSettings.StringTable.ReadPackedString(6362));
			list.Add(BatchSettings.StringTable.ReadPackedString(6379));
			list.Add(BatchSettings.StringTable.ReadPackedString(6396));
			list.Add(BatchSettings.StringTable.ReadPackedString(6409));
			list.Add(BatchSettings.StringTable.ReadPackedString(6422));
			list.Add(BatchSettings.StringTable.ReadPackedString(6437));
			list.Add(BatchSettings.StringTable.ReadPackedString(6456));
			list.Add(BatchSettings.StringTable.ReadPackedString(6475));
			list.Add(BatchSettings.StringTable.ReadPackedString(6484));
			list.Add(BatchSettings.StringTable.ReadPackedString(6507));
			list.Add(BatchSettings.StringTable.ReadPackedString(6526));
			list.Add(BatchSettings.StringTable.ReadPackedString(6533));
			list.Add(BatchSettings.StringTable.ReadPackedString(6542));
			list.Add(BatchSettings.StringTable.ReadPackedString(6557));
			list.Add(BatchSettings.StringTable.ReadPackedString(6570));
			list.Add(BatchSettings.StringTable.ReadPackedString(6589));
			list.Add(BatchSettings.StringTable.ReadPackedString(6602));
			list.Add(BatchSettings.StringTable.ReadPackedString(6613));
			list.Add(BatchSettings.StringTable.ReadPackedString(6624));
			list.Add(BatchSettings.StringTable.ReadPackedString(6645));
			list.Add(BatchSettings.StringTable.ReadPackedString(6658));
			list.Add(BatchSettings.StringTable.ReadPackedString(6681));
			// Assigned last, as with hexValues, so after this method returns GetColorNameFromHex
			// finds either no list or a complete one.
			colorNames = list;
		}
	}
}
