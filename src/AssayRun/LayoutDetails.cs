/*
 * Turns plate layouts, given either as a CSV text of (Type, Group) pairs or as a UserLayoutType
 * object, into lists of PlatePositions, and answers counting questions about one plate of them.
 * FromCsvList and FromUserLayout build the plate lists, and every query reaches its plate through
 * GetPositionsForPlate. Each string overload parses its CSV afresh on each call, so callers making
 * many queries can parse once and pass the list instead. The remaining methods rewrite an
 * AssayRunDetailsAssayUserDataLayout in place, replacing its UserLayout with a new multi layout
 * and setting IsMultiple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using AssayRun.Utility;
using NormeRex.Data.Xml;

namespace AssayRun
{
	public static class LayoutDetails
	{
		//LayoutDetails.Position.Type = 1 will represent unused, which is default
		public static readonly int UnusedType = 1;

		/// <summary>
		/// One layout position: its sample type, its group within that type, and for user layouts
		/// its zero-based grid row and column.
		/// </summary>
		public struct Position
		{
			public Position(int type, int group)
				: this()
			{
				this.Type = type;
				this.Group = group;
			}

			/// <summary>
			/// The position's row and column (zero-based) in a layout whose grid is known (a user
			/// layout); 0 in a CSV layout, whose positions stand in grid order already.
			/// </summary>
			public Position(int type, int group, int row, int column)
				: this(type, group)
			{
				this.Row = row;
				this.Column = column;
			}

			public int Type { get; private set; }
			public int Group { get; private set; }
			public int Row { get; private set; }
			public int Column { get; private set; }
		}

		/// <summary>
		/// The positions of one plate in grid order, with the zero-based plate number that queries
		/// look it up by.
		/// </summary>
		public class PlatePositions
		{
			public PlatePositions(List<Position> positions, int plate)
			{
				this.Positions = positions;
				this.Plate = plate;
			}

			public List<Position> Positions { get; private set; }
			public int Plate { get; private set; }
		}

		/// <summary>
		/// Plate numbers past the end are clamped to the last plate rather than rejected; with 3
		/// plates, asking for plate 5 returns plate 2. Only negative numbers throw.
		/// </summary>
		public static List<Position> GetPositionsForPlate(this List<PlatePositions> platePositions, int plate)
		{
			var count = platePositions.Count;
			if (plate < 0)
				throw new ArgumentException("Plate number out of range " + plate + ", range is 0-" + (count - 1));

			if (plate >= count)
				plate = count - 1;

			// Looks the plate up by its Plate number, not by list index, so a list whose numbers
			// don't include the clamped value throws here.
			var pp = platePositions.FirstOrDefault(x => x.Plate == plate);
			if (pp == null)
				throw new System.InvalidProgramException("Cannot find plate " + plate);

			return pp.Positions;
		}

		/// <summary>
		/// Accepts either an unbracketed list for one plate, such as "1,0,2,1", or one bracketed
		/// list per plate, such as "[1,0,2,1],[3,1,1,0],". Plates are numbered 0, 1, ... in the
		/// order they appear.
		/// </summary>
		public static List<PlatePositions> FromCsvList(string csvList)
		{
			if (csvList == null)
				throw new System.ArgumentNullException();

			if (csvList == "")
				throw new System.InvalidOperationException();

			csvList = csvList.TrimStart();

			var countOpenBrackets = csvList.Count(x => x == '[');
			var countClosedBrackets = csvList.Count(x => x == ']');
			if (countOpenBrackets != countClosedBrackets)
			{
				throw new ArgumentException("Mismatch in [ and ]");
			}

			// With no brackets the whole string is one plate; otherwise each "[" starts one plate.
			var numPlates = countOpenBrackets == 0 ? 1 : countOpenBrackets;
			var isBracketed = numPlates > 0;

			// Splitting "[1,0,2,1],[3,1,1,0]," on brackets gives "1,0,2,1", ",", "3,1,1,0" and
			// ","; dropping the bare "," entries leaves one entry per plate, which must match the
			// bracket count.
			var plateCsvArray = csvList.Split(new char[] { '[', ']' }, StringSplitOptions.RemoveEmptyEntries);
			var plateCsvArrayWithoutCommaEntries = plateCsvArray.Where(x => x != ",").ToArray(); //for backwards-compatability, an extra "," is added a the end of the original string
			if (numPlates != plateCsvArrayWithoutCommaEntries.Length)
				throw new System.InvalidProgramException();

			var plates = new List<PlatePositions>();
			for (int plateNum = 0; plateNum < numPlates; plateNum++)
			{
				var plateCsv = plateCsvArrayWithoutCommaEntries[plateNum];

				var positions = FromCsvListSinglePlate(plateCsv, plateNum);
				plates.Add(new PlatePositions(positions, plateNum));
			}

			return plates;
		}

		/// <summary>
		/// Reads the text as alternating Type, Group values; "2,1,2,1,3,2" gives (2,1), (2,1),
		/// (3,2). Empty entries are dropped, so a trailing comma is tolerated, and int.Parse throws
		/// on any value that is not an integer. Row and Column stay 0.
		/// </summary>
		private static List<Position> FromCsvListSinglePlate(string plateCsv, int plateNum = 0)
		{
			var splitArray = plateCsv.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			if ((splitArray.Length % 2) != 0)
				throw new ArgumentException("The CSV list must have an even number of elements, it is (Type, Group) for each position in plate: " + plateNum);

			var listPositions = new List<Position>();
			for (int i = 0; i < splitArray.Length; i += 2)
				listPositions.Add(new Position(int.Parse(splitArray[i]), int.Parse(splitArray[i + 1])));

			return listPositions;
		}

		public static int GetNumPositionsOfType(string csvList, int type, int plateNum)
		{
			var lPlates = FromCsvList(csvList);

			return GetNumPositionsOfType(lPlates, type, plateNum);
		}

		public static int GetNumPositionsOfType(List<PlatePositions> platePositions, int type, int plateNum)
		{
			var list = platePositions.GetPositionsForPlate(plateNum);

			return list.Count(x => x.Type == type);
		}

		/// <summary>
		/// True when every used position on the plate has the given type; for example 4 used
		/// positions, all of type 2, give true for type 2.
		/// </summary>
		public static bool IsTypeOnlyTypeUsed(this List<PlatePositions> platePositions, int type, int plateNum)
		{
			var numPositionsOfType = LayoutDetails.GetNumPositionsOfType(platePositions, type, plateNum);
			var numPositionsUsed = LayoutDetails.GetNumPositionsUsed(platePositions, plateNum);

			return (numPositionsOfType == numPositionsUsed);
		}

		public static int GetNumPositionsUsed(List<PlatePositions> platePositions, int plateNum)
		{
			var list = platePositions.GetPositionsForPlate(plateNum);

			// Counts every position whose type is not UnusedType, whatever its group.
			return list.Count(x => x.Type != LayoutDetails.UnusedType);
		}


		public static int GetNumReplicatesOfGroup(string csvList, int type, int group, int plateNum)
		{
			var lPlates = FromCsvList(csvList);

			return GetNumReplicatesOfGroup(lPlates, type, group, plateNum);
		}

		public static int GetNumReplicatesOfGroup(this List<PlatePositions> platePositions, int type, int group, int plateNum)
		{
			var list = platePositions.GetPositionsForPlate(plateNum);

			return list.Count(x => x.Type == type && x.Group == group);
		}

		/// <summary>
		/// True when each group of the type has exactly one position: 3 groups over 3 positions
		/// gives true, 3 groups over 6 positions gives false.
		/// </summary>
		public static bool AreAllGroupsOfTypeSinglet(this List<PlatePositions> platePositions, int type, int plateNum)
		{
			var numGroups = GetNumGroupsOfType(platePositions, type, plateNum);
			var numReplicates = GetNumPositionsOfType(platePositions, type, plateNum);

			return (numGroups == numReplicates);
		}

		/// <summary>
		/// Yields the zero-based indexes of matching positions within the plate's list, which
		/// GetPositionId turns into well names.
		/// </summary>
		public static IEnumerable<int> GetPositionsOfGroup(this List<LayoutDetails.PlatePositions> platePositions, int type, int group, int plateNum)
		{
			var positions = platePositions.GetPositionsForPlate(plateNum);

			return positions.IndexesWhere(x => x.Group == group && x.Type == type);
		}

		public static IEnumerable<string> GetPositionIdsOfGroup(List<LayoutDetails.PlatePositions> platePositions, int type, int group, int width, int plateNum)
		{
			foreach (var pos in GetPositionsOfGroup(platePositions, type, group, plateNum))
			{
				yield return GetPositionId(pos, width);
			}
		}

		/// <summary>
		/// Maps a zero-based position to a row letter and a one-based column; with width 12,
		/// position 13 gives row 2 and column 2, so "B2". Rows 1 to 26 become 'A' to 'Z'; a later
		/// row throws.
		/// </summary>
		public static string GetPositionId(int pos, int width)
		{
			var col = GetColFromPos(pos, width);
			var row = GetRowFromPos(pos, width);

			if (row > 26)
				throw new NotImplementedException();

			char rowchar = (char)(65 + row - 1);

			return rowchar + col.ToString();
		}

		public static int GetColFromPos(int pos, int width)
		{
			return 1 + (pos % width);
		}
		public static int GetRowFromPos(int pos, int width)
		{
			return 1 + (pos / width);
		}

		public static int GetNumGroupsOfType(string csvList, int type, int plateNum)
		{
			var lPlates = FromCsvList(csvList);
			return GetNumGroupsOfType(lPlates, type, plateNum);
		}

		/// <summary>
		/// Groups of a type must be numbered 1..N without gaps, with any number of positions per
		/// group. Groups {1,2,3} return 3, {2,3} throws because numbering does not start at 1, and
		/// {1,3} throws because the largest group 3 differs from the count 2. No positions of the
		/// type return 0.
		/// </summary>
		public static int GetNumGroupsOfType(this List<PlatePositions> platePositions, int type, int plateNum)
		{
			if (type == LayoutDetails.UnusedType)
				throw new ArgumentException("type cannot be unused");

			var list = platePositions.GetPositionsForPlate(plateNum);

			var groups = list.Where(pos => pos.Type == type).Select(pos => pos.Group);

			var sortedDistinctGroupsArray = groups.Distinct().OrderBy(x => x).ToArray();
			var length = sortedDistinctGroupsArray.Length;
			if (length == 0)
				return 0;

			if (sortedDistinctGroupsArray[0] != 1)
				throw new System.InvalidProgramException("Group numbering does not start at 1");

			if (sortedDistinctGroupsArray[length - 1] != length)
				throw new System.InvalidProgramException("Group numbering is not sequential");

			return length;
		}

		/// <summary>
		/// Writes one "type,numGroups" pair per distinct type, sorted by type and including the
		/// unused type. For types 1 (group 0), 2 (groups 1, 1, 2) the text is "1,1,2,2". The return
		/// value is the number of used positions, 3 in that example.
		/// </summary>
		public static int CreateTypeGroupCountCsv(string csvList, out string typeGroupCountCsv, int plateNum)
		{
			var lPlates = FromCsvList(csvList);

			var list = lPlates.GetPositionsForPlate(plateNum);
			var numPositionsUsed = list.Count(x => x.Type != UnusedType);

			var sortedTypesInUse = list.Select(pos => pos.Type).Distinct().OrderBy(x => x);

			var typeGroupCount = sortedTypesInUse.Select(type => new { type, positionsOfType = list.Where(pos => pos.Type == type) })
				.Select(d => new { Type = d.type, NumGroups = d.positionsOfType.Select(x => x.Group).Distinct().Count(), NumPositions = d.positionsOfType.Count() });

			var sb = new StringBuilder();
			{
				bool isFirst = true;
				foreach (var t in typeGroupCount)
				{
					if (!isFirst)
						sb.Append(",");
					else
						isFirst = false;

					sb.AppendFormat("{0},{1}", t.Type, t.NumGroups);
				}
			}

			typeGroupCountCsv = sb.ToString();

			return numPositionsUsed;
		}

		/// <summary>
		/// Being an iterator, the CSV is parsed, and any parse error thrown, only when enumeration
		/// starts, not at the call.
		/// </summary>
		public static IEnumerable<bool> GetIsUsedFromCsv(string csvList, int plateNum)
		{
			var lPlates = FromCsvList(csvList);

			foreach (var isUsed in GetIsUsed(plateNum, lPlates))
			{
				yield return isUsed;
			}
		}

		public static IEnumerable<bool> GetIsUsedFromUserLayout(UserLayoutType userLayoutType, int plateNum)
		{
			var lPlates = LayoutDetails.FromUserLayout(userLayoutType);

			foreach (var isUsed in GetIsUsed(plateNum, lPlates))
			{
				yield return isUsed;
			}
		}

		/// <summary>
		/// Yields one flag per position in grid order, true where the type is anything but
		/// UnusedType.
		/// </summary>
		private static IEnumerable<bool> GetIsUsed(int plateNum, List<LayoutDetails.PlatePositions> listPlates)
		{
			var list = listPlates.GetPositionsForPlate(plateNum);

			foreach (var l in list)
			{
				yield return (l.Type != LayoutDetails.UnusedType);
			}
		}

		/// <summary>
		/// Builds new lists and leaves the original unchanged. The new positions keep Type and
		/// Group only, so Row and Column become 0 even for positions read from a user layout.
		/// </summary>
		public static List<PlatePositions> ReplaceTypesWithType(List<PlatePositions> platePositionsOriginal, int[] typeIdsToReplace,
			int typeIdReplacement)
		{
			var listOfPlatePositions = new List<PlatePositions>();

			foreach (var plate in platePositionsOriginal)
			{
				var positions = new List<Position>();
				foreach (var position in plate.Positions)
				{
					var type = position.Type;
					if (typeIdsToReplace.Contains(type))
						type = typeIdReplacement;

					positions.Add(new Position(type, position.Group));
				}

				listOfPlatePositions.Add(new PlatePositions(positions, plate.Plate));
			}

			return listOfPlatePositions;
		}

		/// <summary>
		/// A multi layout gives one plate per MultiLayout entry in array order; otherwise
		/// SingleLayoutLight must be present and becomes plate 0.
		/// </summary>
		public static List<PlatePositions> FromUserLayout(UserLayoutType userLayout)
		{
			var list = new List<PlatePositions>();

			var plateNum = 0;
			if (userLayout.MultiLayout != null)
			{
				foreach (var multiLayout in userLayout.MultiLayout)
				{
					//UserLayoutType.MultiLayout is already 0 indexed - no need to use multiLayout.id, which is 1 indexed

					var pos = CreatePlatePositions(userLayout, multiLayout.LayoutPos, plateNum);
					list.Add(pos);
					plateNum++;
				}
			}
			else
			{
				if (userLayout.SingleLayoutLight == null)
					throw new InvalidProgramException();

				var pos = CreatePlatePositions(userLayout, userLayout.SingleLayoutLight.LayoutPositions, 0);
				list.Add(pos);
			}

			return list;
		}

		/// <summary>
		/// A single light layout must list every grid position, in row-major order; with width 12,
		/// index 13 becomes row 1, column 1.
		/// </summary>
		private static PlatePositions CreatePlatePositions(UserLayoutType userLayout,
			UserLayoutTypeSingleLayoutLightLayoutPos[] layoutPositions, int plateNum)
		{
			if (layoutPositions.Length != userLayout.LayoutDimensions.Height * userLayout.LayoutDimensions.Width)
				throw new System.InvalidProgramException("Current implementation assumes a LayoutPos for every position");

			var positions = layoutPositions.Select((pos, i) => new Position(pos.TypeId, pos.Group, i / userLayout.LayoutDimensions.Width, i % userLayout.LayoutDimensions.Width));
			return new PlatePositions(positions.ToList<Position>(), plateNum);
		}


		/// <summary>
		/// A full list is taken in order as above. A shorter list is sparse: every position starts
		/// as UnusedType with group 0, and each listed entry is placed by its one-based Id, so Id
		/// 13 at width 12 fills index 12, row 1, column 0.
		/// </summary>
		private static PlatePositions CreatePlatePositions(UserLayoutType userLayout,
			UserLayoutTypeLayoutPositionsLayoutPos[] layoutPositions, int plateNum)
		{
			var numPositionsTotal = userLayout.LayoutDimensions.Height * userLayout.LayoutDimensions.Width;

			if (layoutPositions.Length == numPositionsTotal)
			{
				var positions = layoutPositions.Select((pos, i) => new Position(pos.TypeId, pos.Group, i / userLayout.LayoutDimensions.Width, i % userLayout.LayoutDimensions.Width));
				return new PlatePositions(positions.ToList<Position>(), plateNum);
			}
			else
			{
				var positions = new Position[numPositionsTotal];
				for (int i = 0; i < numPositionsTotal; i++)
					positions[i] = new Position(LayoutDetails.UnusedType, 0, i / userLayout.LayoutDimensions.Width, i % userLayout.LayoutDimensions.Width);

				foreach (var pos in layoutPositions)
				{
					positions[pos.Id - 1] = new Position(pos.TypeId, pos.Group, (pos.Id - 1) / userLayout.LayoutDimensions.Width, (pos.Id - 1) % userLayout.LayoutDimensions.Width);
				}

				return new PlatePositions(positions.ToList<Position>(), plateNum);
			}
		}


		/// <summary>
		/// The CSV must describe exactly one plate. Each position becomes a LayoutPos with a
		/// one-based Id equal to its order, and the values are cast to byte.
		/// </summary>
		public static void SetupMultiUserLayoutFromCsvLayout(AssayRunDetailsAssayUserDataLayout userDataLayout)
		{
			var lPlates = FromCsvList(userDataLayout.Data);
			var numPlates = lPlates.Count;
			if (numPlates != 1)
				throw new System.InvalidProgramException();

			var numPositions = lPlates[0].Positions.Count;
			var layoutPositions = new UserLayoutTypeLayoutPositionsLayoutPos[numPositions];
			for (int i = 0; i < numPositions; i++)
			{
				var pos = lPlates[0].Positions[i];
				layoutPositions[i] = new UserLayoutTypeLayoutPositionsLayoutPos()
				{
					Group = (byte)pos.Group,
					TypeId = (byte)pos.Type,
					Id = (byte)(i + 1),
				};
			}

			UserLayoutType ult = CreateDefaultMulti(layoutPositions);

			userDataLayout.UserLayout = ult;
			userDataLayout.IsMultiple = true;
		}

		/// <summary>
		/// Wraps the positions in a UserLayoutType holding one MultiLayout entry with fixed curve
		/// container and curve type settings; no dimensions are set here.
		/// </summary>
		private static UserLayoutType CreateDefaultMulti(UserLayoutTypeLayoutPositionsLayoutPos[] layoutPos)
		{
			var ultpl = new UserLayoutTypeLayoutPositions
			{
				LayoutPos = layoutPos,
				UseCurveContainer = 1,
				UseCurveContainerSpecified = true,
				UseCurveType = 2,
				UseCurveTypeSpecified = true,
			};

			var positions = new UserLayoutTypeLayoutPositions[] { ultpl };

			var ult = new UserLayoutType
			{
				MultiLayout = positions,
			};

			return ult;
		}

		/// <summary>
		/// Copies the first NumPositions entries of the light layout in order, numbering them 1..N,
		/// and leaves the data layout holding only the new multi layout.
		/// </summary>
		public static void ConvertSingleLayoutLightToMultiLayout(AssayRunDetailsAssayUserDataLayout userDataLayout)
		{
			var slight = userDataLayout.UserLayout.SingleLayoutLight;
			if (slight == null)
				throw new System.InvalidProgramException();

			var numPositions = slight.NumPositions;
			var layoutPositions = new UserLayoutTypeLayoutPositionsLayoutPos[numPositions];
			for (int i = 0; i < numPositions; i++)
			{
				var pos = slight.LayoutPositions[i];
				layoutPositions[i] = new UserLayoutTypeLayoutPositionsLayoutPos()
				{
					Group = (byte)pos.Group,
					TypeId = (byte)pos.TypeId,
					Id = (byte)(i + 1),
				};
			}

			UserLayoutType ult = CreateDefaultMulti(layoutPositions);

			userDataLayout.UserLayout = ult;
			userDataLayout.IsMultiple = true;
			userDataLayout.UserLayout.SingleLayoutLight = null;
		}

		/// <summary>
		/// Appends copies of the last MultiLayout entry until there are newNumLayouts of them; with
		/// 2 layouts and 5 requested, 3 are appended. A request at or below the current count
		/// changes nothing.
		/// </summary>
		public static void ExtendMultiLayout(AssayRunDetailsAssayUserDataLayout userDataLayout, int newNumLayouts)
		{
			var ult = userDataLayout.UserLayout;
			if (ult.MultiLayout == null)
				throw new System.InvalidProgramException();

			// The existing MultiLayout must have at least one entry, because the last one is the
			// template.
			var numCurrentLayouts = ult.MultiLayout.Count();
			var multiLayoutToExtend = ult.MultiLayout[numCurrentLayouts - 1];
			var list = ult.MultiLayout.ToList();
			while (newNumLayouts > numCurrentLayouts)
			{
				list.Add(multiLayoutToExtend);
				newNumLayouts--;
			}

			ult.MultiLayout = list.ToArray();
		}

		/// <summary>
		/// zPosition is a zero-based index into the plate's positions in grid order; an index past
		/// the end throws from ElementAt. The tuple holds (Type, Group).
		/// </summary>
		public static Tuple<int, int> GetSampleTypeGroupForPosition(this List<PlatePositions> platePositions, int plateNum, int zPosition)
		{
			var pos = platePositions.GetPositionsForPlate(plateNum).ElementAt(zPosition);

			return new Tuple<int, int>(pos.Type, pos.Group);
		}


	}
}
