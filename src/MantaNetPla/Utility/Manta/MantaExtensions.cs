/*
 * Extension helpers over the COM plate, matrix and template objects that bridge their mixed
 * numbering. Plate, matrix and well numbers come in one-based, but GetCommonMatrixData takes a
 * zero-based index. Readings go plate to matrix collection, then to common matrix data, then to a
 * well enumerator already placed on the first well, so callers read Current before moving.
 * Template helpers count well types across plate layouts, and the last two methods yield per-well
 * group numbers and types.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace MantaNetPla.Utility.Manta
{
	static class MantaExtensions
	{
		/// <summary>
		/// Counts plates by walking the Plates enumeration; a Plates value that is not IEnumerable
		/// gives 0.
		/// </summary>
		static internal int GetNumPlates(this MATRIXDATALib.PlatesData platesData)
		{
			int iNumPlates = 0;

			IEnumerable enumerable = platesData.Plates as IEnumerable;
			if (enumerable != null)
			{
				foreach (object obj in enumerable)
				{
					iNumPlates++;
				}
			}

			return iNumPlates;
		}

		static internal int GetNumMatrices(this MATRIXDATALib.PlatesData platesData)
		{
			// Takes the matrix count from plate 1 only; with no plates, GetMatrixDataCollection
			// throws ApplicationException.
			MATRIXDATALib.IMatrixDataCollection mdc = GetMatrixDataCollection(platesData, 1);
			return mdc.Count;
		}

		static internal double GetEndpointValue(this MATRIXDATALib.PlatesData platesData, int iPlateNum, int iMatrixNum, int iWellNum)
		{
			// PlateNumber (one based)
			Debug.Assert(iPlateNum > 0);
			// MatrixNumber (one based)
			Debug.Assert(iMatrixNum > 0);
			// WellNumber (one based)
			Debug.Assert(iWellNum > 0);

			MATRIXDATALib.MatrixDataCollection mdc = platesData.GetMatrixDataCollection(iPlateNum);
			// Turns the one-based matrix number into the zero-based index GetCommonMatrixData
			// takes; that method adds one back for the one-based Item.
			MATRIXDATALib.ICommonMatrixData cmd = mdc.GetCommonMatrixData(iMatrixNum - 1);
			IEnumerator enumerator = cmd.GetWellDataEnumerator();
			// The enumerator already sits on well 1, so iWellNum - 1 moves reach the requested
			// well: well 3 takes two MoveNext calls.
			for (int i = 1; i < iWellNum; i++)
			{
				enumerator.MoveNext();
			}
			MATRIXDATALib.IEndpointWellData ewd = enumerator.Current as MATRIXDATALib.IEndpointWellData;
			return ewd.Reading;
		}

		static internal double[] GetEndpointValues(this MATRIXDATALib.PlatesData platesData, int iPlateNum, int iMatrixNum, int numWells)
		{
			// PlateNumber (one based)
			Debug.Assert(iPlateNum > 0);
			// MatrixNumber (one based)
			Debug.Assert(iMatrixNum > 0);

			// numWells must be at least 1, because the first reading is stored before the loop
			// while the enumerator is on well 1. Each pass then moves one well, so 96 wells take
			// one read plus 95 move-and-read pairs.
			double[] results = new double[numWells];
			MATRIXDATALib.MatrixDataCollection mdc = platesData.GetMatrixDataCollection(iPlateNum);
			MATRIXDATALib.ICommonMatrixData cmd = mdc.GetCommonMatrixData(iMatrixNum - 1);
			IEnumerator enumerator = cmd.GetWellDataEnumerator();

			int counter = 0;

			results[counter++] = (enumerator.Current as MATRIXDATALib.IEndpointWellData).Reading;
			for (int i = 1; i < numWells; i++)
			{
				enumerator.MoveNext();
				results[counter++] = (enumerator.Current as MATRIXDATALib.IEndpointWellData).Reading;
			}
			return results;
		}

		static internal MATRIXDATALib.MatrixDataCollection GetMatrixDataCollection(this MATRIXDATALib.PlatesData platesData, int iPlateNum)
		{
			// PlateNumber (one based)
			Debug.Assert(iPlateNum > 0);

			int iNumPlates = 0;

			// Plates are counted from 1 while enumerating, and the element whose count equals
			// iPlateNum is returned through an as cast. A number past the last plate, or a Plates
			// value that is not enumerable, ends in ApplicationException.
			IEnumerable enumerable = platesData.Plates as IEnumerable;
			if (enumerable != null)
			{
				foreach (object obj in enumerable)
				{
					iNumPlates++;
					if (iPlateNum == iNumPlates)
					{
						return obj as MATRIXDATALib.MatrixDataCollection;
					}
				}
			}
			throw new ApplicationException("PlateNumber: " + iPlateNum.ToString() + " not found");
		}

		internal static MATRIXDATALib.ICommonMatrixData GetCommonMatrixData(this MATRIXDATALib.IMatrixDataCollection mdc, int izMatrixNum)
		{
			Debug.Assert(mdc != null);
			// Zero based
			Debug.Assert(izMatrixNum >= 0);

			if (mdc.Count == 0)
			{
				// this can happen if the specified matrix number is
				// a calculated matrix but there are no transforms or
				// no transforms which create matrix results
				throw new InvalidProgramException("There are no matrices in this IMatrixDataCollection (this can happen if the specified matrix number is a calculated matrix but there are no transforms or no transforms which create matrix results)");
			}

			Debug.Assert(izMatrixNum < mdc.Count);
			MATRIXDATALib.ICommonMatrixData cmd = mdc.Item(izMatrixNum + 1) as MATRIXDATALib.ICommonMatrixData; // Matrix numbers are hard-coded as one-based
			Debug.Assert(cmd != null);
			return cmd;
		}

		internal static System.Collections.IEnumerator GetWellDataEnumerator(this MATRIXDATALib.ICommonMatrixData cmd)
		{
			Debug.Assert(cmd != null);
			IEnumerable ie = cmd.Wells as IEnumerable;
			Debug.Assert(ie != null);
			IEnumerator enumerator = ie.GetEnumerator();
			Debug.Assert(enumerator != null);
			// Reset and then one MoveNext leave Current on the first well, which GetEndpointValue
			// and GetEndpointValues rely on.
			enumerator.Reset();
			enumerator.MoveNext();
			return enumerator;
		}

		internal static System.Collections.IEnumerator GetKineticCyclesDataEnumerator(this MATRIXDATALib.IKineticWellData kwd)
		{
			Debug.Assert(kwd != null);
			IEnumerable ie = kwd.Cycles as IEnumerable;
			Debug.Assert(ie != null);
			IEnumerator enumerator = ie.GetEnumerator();
			Debug.Assert(enumerator != null);
			enumerator.Reset();
			enumerator.MoveNext();
			return enumerator;
		}

		internal static int GetNumPlatesPlateLayoutToRead(this TEMPLATESLib.Template template)
		{
			TEMPLATESLib.PlateLayouts pls
			= template.PlateLayoutsToRead as TEMPLATESLib.PlateLayouts;
			Debug.Assert(pls != null);
			return pls.Count;
		}

		internal static TEMPLATESLib.PlateLayout GetPlateLayoutToRead(this TEMPLATESLib.Template template, int iPlateNum)
		{
			Debug.Assert(iPlateNum > 0);
			TEMPLATESLib.PlateLayouts pls = template.PlateLayoutsToRead as TEMPLATESLib.PlateLayouts;
			Debug.Assert(iPlateNum <= pls.Count);
			// PlateLayouts.Item is indexed from 1, matching iPlateNum; the range asserts run only
			// in debug builds.
			return pls.Item(iPlateNum) as TEMPLATESLib.PlateLayout;
		}

		internal static bool IsTypeUsedOnAnyReadPlate(this TEMPLATESLib.Template template, int iTypeID)
		{
			IEnumerable ie = template.PlateLayoutsToRead as IEnumerable;
			foreach (TEMPLATESLib.PlateLayout pl in ie)
			{
				// The layout indexer gives how many wells of that type the plate holds; the first
				// plate with a positive count ends the search.
				if (pl[iTypeID] > 0) return true;
			}
			return false;
		}

		internal static void CreateListOfUsedGroups(this TEMPLATESLib.Template template, ref List<int> listOfUsedGroups, bool bAllPlates)
		{
			List<int> listOfCounts = new List<int>();
			// The counts list is local, so only the used-group list reaches the caller.
			CreateListsOfUsedGroupsAndCounts(template, ref listOfUsedGroups, ref listOfCounts, bAllPlates);
		}

		/// <summary>
		/// Keeps the two lists parallel, so counts[i] belongs to listOfUsedGroups[i], and it scans
		/// template.PlateLayouts, not PlateLayoutsToRead. For example, type 5 with 40 wells on each
		/// of two plates gives [5] and [80] with bAllPlates true, but [5] and [40] when only the
		/// first plate is checked.
		/// </summary>
		internal static void CreateListsOfUsedGroupsAndCounts(this TEMPLATESLib.Template template, ref List<int> listOfUsedGroups, ref List<int> listOfCounts, bool bAllPlates)
		{
			// foreach selected WellType   
			foreach (object obj in template.SelectedWellTypes as object[])
			{
				int iWellType = (int)obj;

				// foreach plate
				TEMPLATESLib.PlateLayouts pls = template.PlateLayouts;
				foreach (TEMPLATESLib.PlateLayout pl in pls)
				{
					int iCountPresent = pl[iWellType];
					if (iCountPresent > 0)
					{
						if (!listOfUsedGroups.Contains(iWellType))
						{
							listOfUsedGroups.Add(iWellType);
							listOfCounts.Add(iCountPresent);
						}
						else
						{
							Debug.Assert(bAllPlates);
							Debug.Assert(listOfCounts.Count == listOfUsedGroups.Count);
							int izIndexAlreadyRecorded = listOfUsedGroups.IndexOf(iWellType);
							Debug.Assert(izIndexAlreadyRecorded >= 0);
							Debug.Assert(izIndexAlreadyRecorded < listOfCounts.Count);
							listOfCounts[izIndexAlreadyRecorded] = listOfCounts[izIndexAlreadyRecorded] + iCountPresent;
						}
					}
					// if first plate only then continue to next well type - we are done
					if (!bAllPlates)
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Adds each read plate's count for the type and skips zero or negative counts: counts 10,
		/// 0 and 12 give 22.
		/// </summary>
		internal static int GetNumGroupsOnAllPlates(this TEMPLATESLib.Template template, int iTypeID)
		{
			int iNumPlates = template.GetNumPlatesPlateLayoutToRead();
			Debug.Assert(iNumPlates > 0);

			int total = 0;
			int iCountOnPlate;
			for (int i = 1; i <= iNumPlates; i++)
			{
				TEMPLATESLib.PlateLayout plate = template.GetPlateLayoutToRead(i);
				iCountOnPlate = plate[iTypeID];
				if (iCountOnPlate > 0)
				{
					total += iCountOnPlate;
				}
			}
			return total;
		}

		internal static TEMPLATESLib.WellType GetWellTypeByIndex(this TEMPLATESLib.WellTypesManager wtm, int iWellType)
		{
			Debug.Assert(wtm != null);
			TEMPLATESLib.WellType welly = wtm.WellTypes.GetByIndex(iWellType) as TEMPLATESLib.WellType;
			Debug.Assert(welly != null);
			// The assert acts only in debug builds; release builds reach this throw.
			if (welly == null)
			{
				throw new ApplicationException("WellType with index: " + iWellType.ToString() + " not found");
			}
			return welly;
		}

		internal static TRANSFORMSLib.TransformManager GetTransformManager(this MASSDATALib.AssayResultVersion arv)
		{
			// Goes from result version to protocol to transform manager through as casts, so a
			// mismatched type yields null.
			return (arv.AssayProtocol as MASSDATALib.AssayProtocol).TransformManager as TRANSFORMSLib.TransformManager;
		}

		internal static TRANSFORMSLib.TransformCollection GetConfiguredTransforms(this MASSDATALib.AssayResultVersion arv)
		{
			return arv.GetTransformManager().Configured as TRANSFORMSLib.TransformCollection;
		}

		internal static IEnumerable<long> GetGroupNums(this TEMPLATESLib.PlateLayout plateLayout)
		{
			// Wells run from 1 to Count, and the iterator is lazy, so the layout is read only as
			// the caller enumerates.
			for (int iThisWell = 1; iThisWell <= plateLayout.Count; iThisWell++)
			{
				yield return plateLayout.get_DetailWellGroup(iThisWell);
			}
		}

		internal static IEnumerable<long> GetGroupTypes(this TEMPLATESLib.PlateLayout plateLayout)
		{
			// Yields in the same well order as GetGroupNums, so the nth items of both sequences
			// describe the same well.
			for (int iThisWell = 1; iThisWell <= plateLayout.Count; iThisWell++)
			{
				yield return plateLayout.get_DetailWellType(iThisWell);
			}
		}
	}
}
