using System;
using System.Collections;
using System.Diagnostics;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;

using MASSDATALib;
using MATRIXDATALib;
using TEMPLATESLib;
using MACONTROLSLib;
using NORMEREXLINKLib;
using TRANSFORMSLib;
using QuavaRia;

/// <summary>
/// This file contains extensions for common COM classes to assist when using the API from .Net
/// </summary>
public static class MantaExtensions
{
    #region Matrix Data Extensions
    /// <summary>
    ///  Get the number of plates in a set of plates
    /// </summary>
    /// <param name="platesData"> the target plates data</param>
    /// <returns>The number of plates in the set.</returns>
    public static int GetNumPlates(this PlatesData platesData)
    {
        // Counts by walking the collection, because the Plates object is only known to be
        // enumerable here and no count is read from it. Returns 0 when Plates is not an
        // IEnumerable.
        int iCount = 0;
        IEnumerable enumerable = platesData.Plates as IEnumerable;
        if (enumerable != null)
        {
            foreach (var i in enumerable)
            {
                ++iCount;
            }
        }
        return iCount;
    }

    /// <summary>
    /// Get the number of matrices in a set of <see cref="PlatesData"/>
    /// </summary>
    /// <param name="platesData"> the target plates data</param>
    /// <returns>The number of matrices on the first plate (e.g. Primary and Secondary)</returns>
    public static int GetNumMatrices(this PlatesData platesData)
    {
        // Only the first plate is inspected, so every plate is assumed to carry the same number of
        // matrices. With no plates, GetMatrixDataCollection throws.
        var mdc = platesData.GetMatrixDataCollection(1);
        return mdc.Count;
    }

    /// <summary>
    /// Get the endpoint data value for the indexed well.
    /// </summary>
    /// <param name="platesData"> the target plates data</param>
    /// <param name="iPlateNum">1 based plate number to access</param>
    /// <param name="iMatrixNum">1 based matrix (readout) number to access</param>
    /// <param name="iWellNum">an offset into wells of the 1 based well number to access.</param>
    /// <returns>The wells worth of data for the matrix identified.</returns>
    /// <remarks>Note that if there are well numbers is sub-lists as in the case of tips or racks
    /// it will flatten to a collection of wells in column order - matching a plate reader.</remarks>
    /// <remarks>Only handles endpoint assays.  For kinetic assays there is some time manipulation involved, which would complicate things</remarks>
    public static double GetEndpointValue(this PlatesData platesData, int iPlateNum, int iMatrixNum, int iWellNum)
    {
        Debug.Assert(iPlateNum > 0);
        Debug.Assert(iMatrixNum > 0);
        Debug.Assert(iWellNum > 0);
        var mdc = platesData.GetMatrixDataCollection(iPlateNum);
        // The matrix number is 1 based here but GetCommonMatrixData takes a 0 based index, so
        // subtract one.
        var cmd = mdc.GetCommonMatrixData(iMatrixNum - 1);
        var wellEnum = cmd.GetWellDataEnumerator();
        // The enumerator already sits on well 1, so reaching well N takes N-1 moves; for well 5
        // that is 4 calls to MoveNext.
        for (int i=1;i<iWellNum;i++)
        {
            // The result of MoveNext is not checked, so a well number past the end leaves Current
            // undefined rather than failing here.
            wellEnum.MoveNext();
        }
        // The cast gives null for non-endpoint (e.g. kinetic) well data, and reading Reading then
        // throws a NullReferenceException.
        var endpointWellData = wellEnum.Current as IEndpointWellData;
        return endpointWellData.Reading;
    }

    /// <summary>
    /// Get the endpoint data values for the first wells of a matrix.
    /// </summary>
    /// <param name="platesData"> the target plates data</param>
    /// <param name="iPlateNum">1 based plate number to access</param>
    /// <param name="iMatrixNum">1 based matrix (readout) number to access</param>
    /// <param name="numWells">the number of wells to read.</param>
    /// <returns>The wells worth of data for the matrix identified.</returns>
    /// <remarks>Note that if there are well numbers is sub-lists as in the case of tips or racks
    /// it will flatten to a collection of wells in column order - matching a plate reader.</remarks>
    public static double[] GetEndpointValues(this PlatesData platesData, int iPlateNum, int iMatrixNum, int numWells)
    {
        Debug.Assert(iPlateNum > 0);
        Debug.Assert(iMatrixNum > 0);
        // numWells must be at least 1, since the first value is always read; with zero the first
        // write is out of range.
        var values = new double[numWells];

        var mdc = platesData.GetMatrixDataCollection(iPlateNum);
        var cmd = mdc.GetCommonMatrixData(iMatrixNum - 1);
        var wellEnum = cmd.GetWellDataEnumerator();

        int i = 0;
        // Well 1 is already current, so it is read before any MoveNext; moving first would skip it
        // and shift every value by one well.
        values[i++] = (wellEnum.Current as IEndpointWellData).Reading;  //...ensure that this gets its data first before moving along the enumerator
        // Starts at 1 because the first well was taken above; for numWells = 4 this loop runs 3
        // times, filling values[1] to values[3].
        for (int wellNum = 1; wellNum < numWells; wellNum++)
        {
            wellEnum.MoveNext();
            values[i++] = (wellEnum.Current as IEndpointWellData).Reading;
        }

        return values;
    }

    /// <summary>
    /// Retrieve the plate from a set of plates data
    /// </summary>
    /// <param name="platesData">the target plates data</param>
    /// <param name="iPlateNum">The 1 based plate to retrieve</param>
    /// <returns>A matrix data collection (array of matrices) for the given plate number</returns>
    /// In Matrix Data - Each plate is represented as a matrix.  There are as many matrices as readouts taken from a plate (with endpoint assays)
    /// - otherwise there are as many matrices as cycle times taken from a plate (with kinetic assays).
    /// - Eg. a plate read three readouts has three matrices in the plate matrix
    public static MatrixDataCollection GetMatrixDataCollection(this PlatesData platesData, int iPlateNum)
    {
        Debug.Assert(iPlateNum > 0);
        // Plates are found by a linear walk, so reaching plate N costs N steps, and callers that
        // loop over all plates pay a quadratic cost.
        int iCount = 0;
        var enumerable = platesData.Plates as IEnumerable;
        if (enumerable != null)
        {
            foreach (var i in enumerable)
            {
                ++iCount;
                if (iPlateNum == iCount)
                {
                    // Gives null when the item is not a MatrixDataCollection, rather than
                    // throwing.
                    return i as MatrixDataCollection;
                }
            }
        }
        // Reached for a plate number past the last plate, or when Plates is not enumerable.
        throw new ApplicationException("PlateNumber: " + iPlateNum + " not found");
    }

    /// <summary>
    ///  Retrieve the common matrix data from a matrix data collection
    /// </summary>
    /// <param name="mdc">the target matrix data collection</param>
    /// <param name="izMatrixNum">The 0 based matrix to retrieve</param>
    /// <returns>A common matrix data object from the given matrix data collection</returns>
    /// In Matrix Data - Each plate is represented as a matrix.  There are as many matrices as readouts taken from a plate (with endpoint assays)
    /// - otherwise there are as many matrices as cycle times taken from a plate (with kinetic assays).
    /// - Eg. a plate read three readouts has three matrices in the plate matrix
    public static ICommonMatrixData GetCommonMatrixData(this IMatrixDataCollection mdc, int izMatrixNum)
    {
        Debug.Assert(mdc != null);
        Debug.Assert(izMatrixNum >= 0);
        Debug.Assert(izMatrixNum < mdc.Count);
        // The collection's Item is 1 based, so the 0 based index is shifted by one.
        ICommonMatrixData cmd = mdc.Item(izMatrixNum + 1) as ICommonMatrixData;
        Debug.Assert(cmd != null);
        return cmd;
    }

    /// <summary>
    /// Retrieve the first well in a common matrix data
    /// </summary>
    /// <param name="cmd">The target common matrix data</param>
    /// <returns>An enumerator</returns>
    /// This method provides one of the two access methods to a collection of well data - the common matrix data class
    /// itself it also enumerable.
    /// Note that the enumeration is double dipped - meaning that you need to call MoveNext after a Reset to get to the first
    /// item.
    public static IEnumerator GetWellDataEnumerator(this ICommonMatrixData cmd)
    {
        Debug.Assert(cmd != null);
        var enumerable = cmd.Wells as IEnumerable;
        Debug.Assert(enumerable != null);
        var enumerator = enumerable.GetEnumerator();
        Debug.Assert(enumerator != null);
        // Reset leaves the enumerator before the first item, and MoveNext then puts it on the
        // first well; callers rely on Current being valid straight away.
        enumerator.Reset();
        enumerator.MoveNext();
        return enumerator;
    }    

    /// <summary>
    /// Retrieve the cycle data from kinetic well data.
    /// </summary>
    /// <param name="kwd">The well for which to retrieve the cycle data for.</param>
    /// <returns>An enumerator positioned on the first cycle</returns>
    public static IEnumerator GetKineticCyclesDataEnumerator(this IKineticWellData kwd)
    {
        Debug.Assert(kwd != null);
        var enumerable = kwd.Cycles as IEnumerable;
        Debug.Assert(enumerable != null);
        var enumerator = enumerable.GetEnumerator();
        Debug.Assert(enumerator != null);
        // Same positioning as for wells: on return Current is the first cycle.
        enumerator.Reset();
        enumerator.MoveNext();
        return enumerator;
    }

    #endregion Matrix Data Extensions

    #region Template Extensions
    /// <summary>
    /// Get the number of plates in a set of plate layouts
    /// </summary>
    /// <param name="template">The target template</param>
    /// <returns>the number of plate layouts</returns>
    public static int GetNumPlatesPlateLayoutToRead(this Template template)
    {
        PlateLayouts plateLayoutsToRead = template.PlateLayoutsToRead as PlateLayouts;
        Debug.Assert(plateLayoutsToRead != null);
        return plateLayoutsToRead.Count;
    }

    /// <summary>
    /// Get a plate Layout to read
    /// </summary>
    /// <param name="template">THe transview template</param>
    /// <param name="iPlateNum">The 1 based plate to retrieve</param>
    /// <returns>The PlateLayout of the corresponding plate</returns>
    public static PlateLayout GetPlateLayoutToRead(this Template template, int iPlateNum)
    {
        Debug.Assert(iPlateNum > 0);
        PlateLayouts plateLayoutsToRead = template.PlateLayoutsToRead as PlateLayouts;
        // Item is 1 based, so iPlateNum must lie between 1 and Count inclusive.
        Debug.Assert(iPlateNum <= plateLayoutsToRead.Count);
        return plateLayoutsToRead.Item(iPlateNum) as PlateLayout;
    }

    /// <summary>
    /// Find out if a given well type is present in the template
    /// </summary>
    /// <param name="template">the target template</param>
    /// <param name="iTypeID">the well type to return</param>
    /// <returns>True if the well type was on any plate, False if the well type was not on any of the plates</returns>
    public static bool IsTypeUsedOnAnyReadPlate(this Template template, int iTypeID)
    {
        foreach (PlateLayout plateLayout in template.PlateLayoutsToRead as IEnumerable)
        {
            // The indexer gives the count of groups of that type on the layout; any positive count
            // means the type is used.
            if (plateLayout[iTypeID] > 0) return true;
        }
        return false;
    }

    /// <summary>
    /// Creates a list of well groups present on either all or the first plates within a given template
    /// </summary>
    /// <param name="template">the target template</param>
    /// <param name="listOfUsedGroups">the list of groups present in the template</param>
    /// <param name="bAllPlates">True if you want all the group types for all the plates, false if only the
    /// group types on the first plate layout to read is required</param>
    public static void CreateListOfUsedGroups(this Template template, ref List<int> listOfUsedGroups, bool bAllPlates)
    {
        // The counts are built only to satisfy the fuller method, then dropped.
        var listOfCounts = new List<int>();

        //..defer to the more complex and capable method.
        template.CreateListsOfUsedGroupsAndCounts(ref listOfUsedGroups, ref listOfCounts, bAllPlates);
    }

    /// <summary>
    /// Creates a lists of well groups and their counts present on either 
    /// all or the first plates within a given template
    /// </summary>
    /// <param name="template">the target template</param>
    /// <param name="listOfUsedGroups">the list of groups present in the template</param>
    /// <param name="listOfCounts">the respective counts of the groups found in listOfUsedGroups</param>
    /// <param name="bAllPlates">True if you want all the group types for all the plates, false if only the
    /// group types on the first plate layout to read is required</param>
    public static void CreateListsOfUsedGroupsAndCounts(this Template template, ref List<int> listOfUsedGroups, ref List<int> listOfCounts, bool bAllPlates)
    {
        foreach (var o in template.SelectedWellTypes as object[])
        {
            int iWellType = (int)o;
            // This walks PlateLayouts, not PlateLayoutsToRead as the other methods here do.
            var plateLayouts = template.PlateLayouts;
            foreach (PlateLayout pl in plateLayouts)
            {
                var iNum = pl[iWellType];
                if (iNum > 0)
                {
                    // A type is added once, on the first plate where it appears, so the two lists
                    // stay parallel by index. The lists are not cleared, so entries passed in are
                    // kept and added to.
                    if (!listOfUsedGroups.Contains(iWellType))
                    {
                        listOfUsedGroups.Add(iWellType);
                        listOfCounts.Add(iNum);
                    }
                    else
                    {
                        // Only reachable across plates; with one plate per type the
                        // first-plate-only mode never sees a duplicate, unless the caller passed
                        // in a list that already held it.
                        Debug.Assert(bAllPlates);
                        //..well here the same well type has been encountered in more than one plate, so we need
                        //..to increment the running count.
                        Debug.Assert(listOfCounts.Count == listOfUsedGroups.Count);
                        int idx = listOfUsedGroups.IndexOf(iWellType);
                        Debug.Assert(idx >= 0);
                        Debug.Assert(idx < listOfCounts.Count);
                        // Sums counts across plates; a type with 2 groups on plate 1 and 3 on
                        // plate 2 ends with 5.
                        listOfCounts[idx] = listOfCounts[idx] + iNum;
                    }
                }
                // Stopping after the first layout happens whether or not that plate used the type.
                if (bAllPlates == false)
                {
                    //...the first plate is the only one to be considered
                    break;
                }
            }
        }
    }


    /// <summary>
    /// Return the number of wells of a given type in all plates
    /// </summary>
    /// <param name="template">the target template</param>
    /// <param name="iTypeID">the well type in question</param>
    /// <returns>The total number of groups of the type over all plates to read</returns>
    public static int GetNumGroupsOnAllPlates(this Template template, int iTypeID)
    {
        int iNumPlates = template.GetNumPlatesPlateLayoutToRead();
        Debug.Assert(iNumPlates > 0);
        int iNumGroups = 0;
        for (int iPlateNum = 1; iPlateNum <= iNumPlates; iPlateNum += 1)
        {
            var plateLayout = template.GetPlateLayoutToRead(iPlateNum);
            int iCurrentNumGroups = plateLayout[iTypeID];
            // Non-positive values are ignored, so a negative indicator never reduces the total.
            if (iCurrentNumGroups > 0)
            {
                iNumGroups += iCurrentNumGroups;
            }
        }
        return iNumGroups;
    }

    /// <summary>
    /// Return the well type background colour as a hex string
    /// </summary>
    /// <param name="wtm">The target Transview WellsManager</param>
    /// <param name="iWellType">The index of the wll type to return the colour for</param>
    /// <returns>The well colour in hex </returns>
    public static string GetColourStringFromWellType(this WellTypesManager wtm, int iWellType)
    {
        var wt = wtm.GetWellTypeByIndex(iWellType);
        uint color = wt.BackgroundColour;
        // The unsigned OLE colour is reinterpreted bit for bit as a signed int; unchecked keeps
        // values above int.MaxValue from throwing under checked arithmetic.
        int regularColor = unchecked((int)color);
        // FromOle maps known colours to their names, so the result may be a colour name rather
        // than a hex string.
        return ColorTranslator.FromOle(regularColor).Name;
    }

    /// <summary>
    /// Retrieve the well type for a given wells manager
    /// </summary>
    /// <param name="wtm">the target wells manager</param>
    /// <param name="iWellType">the index of the well type to return the colour for</param>
    /// <returns>The well type class matching the index</returns>
    public static TEMPLATESLib.WellType GetWellTypeByIndex(this WellTypesManager wtm, int iWellType)
    {
        Debug.Assert(wtm != null);
        var wt = wtm.WellTypes.GetByIndex(iWellType) as TEMPLATESLib.WellType;
        Debug.Assert(wt != null);
        // Debug.Assert only acts in debug builds; this check keeps release builds from returning
        // null.
        if (wt == null)
        {
            throw new ApplicationException("WellType with index: " + iWellType + " not found");
        }
        return wt;
    }

    #endregion Template Extensions

    #region NormeRex Extensions
    /// <summary>
    /// Get the transform manager assigned to the assay result version
    /// </summary>
    /// <param name="arv">The target assay result version</param>
    /// <returns>the transform manager</returns>
    public static TransformManager GetTransformManager(this AssayResultVersion arv)
    {
        return (((AssayProtocol)arv.AssayProtocol).TransformManager) as TransformManager;
    }

    /// <summary>
    /// Get the configured transforms assigned to the assay result version
    /// </summary>
    /// <param name="arv">The target assay result version</param>
    /// <returns>the collection of transforms</returns>
    public static TransformCollection GetConfiguredTransforms(this AssayResultVersion arv)
    {
        return arv.GetTransformManager().Configured as TransformCollection;
    }

    /// <summary>
    /// Do a recalculation on the input plates in the assay
    /// </summary>
    /// <param name="assayResults">The target assay</param>
    /// <remarks>This method calculates the input plates then generates the analysis controls
    /// This method is useful when cloning an assay and if you have modified the plate data in a non
    /// approved way, e.g. because someone wanted to put pH in a parameter rather than plate header
    /// </remarks>
    public static void Recalculate(this AssayResults assayResults)
    {
        //..first calculate
        assayResults.Calculate();

        //..then get the result
        var assayResultVersion = assayResults.LatestCalculatedVersion as AssayResultVersion;

        //..create an AnalysisControlManager and set it up with the template extracted from the transform manager
        var analysisControlManager = new AnalysisControlManager();
        // The analysis controls are built against the template of the latest calculated version,
        // so Calculate must run first.
        analysisControlManager.Template = assayResultVersion.GetTransformManager().Template;

        //..create the analysis control factory
        var analysisControlFactory = new AControlFactory();

        //..extract all the transforms from the assay
        var transforms = assayResultVersion.GetConfiguredTransforms();

        //..iterate the transforms
        for (int iCount = 0; iCount < transforms.Count; iCount++)
        {
            // The transform collection is 1 based while the loop counter is 0 based.
            var transform = (ITransform)transforms.Item(iCount + 1);
            //..see if this is an analysis transform
            if (transform is ITransformAnalysisControl)
            {
                try
                {
                    // Only transforms that are analysis controls are generated; other transforms
                    // have no output here.
                    analysisControlFactory.Generate(transform, analysisControlManager, assayResultVersion);
                }
                catch (AccessViolationException)
                {
                    //...however there is a potential bug with DEP or possibly COM+, in that even though you may
                    //...have executed the app as admin with DEP disabled it despite this sometimes failed
                    //...by wrapping this here the analysis transform is dropped if if fails, so there will be no output for these
                    string strMsg = "AccessViolationException in analysisControlFactory.Generate Check DEP is disabled in VISTA or use IIS 5 compat mode.";
                    // In release builds this is silent, so a failed analysis control just yields
                    // no output.
                    Debug.Assert(false, strMsg);
                }
            }
        }
    }
    #endregion NormeRex Extensions

    #region Template Extensions

    public static IEnumerable<long> GetGroupNums(this PlateLayout plateLayout)
    {
        for (int i = 1; i <= plateLayout.Count; i++)
        {
            // Layout detail indices run from 1 to Count inclusive.
            yield return plateLayout.get_DetailWellGroup(i);
        }
    }

    public static IEnumerable<long> GetGroupTypes(this PlateLayout plateLayout)
    {
        for (int i = 1; i <= plateLayout.Count; i++)
        {
            // Yields the type for each detail entry in the same order as GetGroupNums, so the two
            // sequences line up by position.
            yield return plateLayout.get_DetailWellType(i);
        }
    }
     #endregion Template Extensions
}
