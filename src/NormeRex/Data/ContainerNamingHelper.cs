/*
 * Maps plate, multiplex (analyte) and rack modes to the label strings used for container headers,
 * tab headers, import columns and notification text, and parses container ids back to a number.
 * Each getter takes a usePlexContainers flag and an isRack flag. In the getters the rack flag wins
 * over the plex flag, whereas ContainerNameSg and ContainerNamePl check the multiplex flag first.
 * The SupportedMeasurements extensions read both flags from UsePlexContainers and IsRack.
 */
using System;
using System.Linq;

using System.ComponentModel;


using System.Windows;


namespace NormeRex.Data
{
	public static class ContainerNamingHelper
	{
		#region Constants

		
		public const string PlexContainerHeader = "Analyte";
		public const string PlateContainerHeader = "Plate";
		public const string RackContainerHeader = "Rack";
				
		public const string PlateIDs = "Plate IDs";
		public const string Analytes = "Analytes";
		public const string AnalyteNames = "Analyte Names";

		public const string PlateIDsTabHeader = PlateIDs;
		public const string AnalytesTabHeader = Analytes;
		public const string RackTabHeader = "Batch ID";

		public const string PlatesImportLeftColumnTitle = "Plate Number";
		public const string AnalytesImportLeftColumnTitle = "Analyte Number";
		public const string RackImportLeftColumnTitle = "Batch";

		#endregion


		#region Public methods

		public static string GetContainerId(bool usePlexContainers, bool isRack=false)
		{
			// For a rack this returns the tab header "Batch ID", not the "Rack" that
			// GetContainerName returns.
			if (isRack)
				return RackTabHeader;
			else
				return usePlexContainers ? PlexContainerHeader : PlateContainerHeader;
		}

		/// <summary>
		/// This is an extension on bool, so it can be called as
		/// usePlexContainers.GetContainerName().
		/// </summary>
		public static string GetContainerName(this bool usePlexContainers, bool isRack = false)
		{
			if (isRack)
				return RackContainerHeader;
			else
				return usePlexContainers ? PlexContainerHeader : PlateContainerHeader;
		}

		public static string GetOneContainerName(bool usePlexContainers, bool isRack = false)
		{
			// Only the rack case differs from GetContainerName: it yields "Batch" instead of
			// "Rack".
			if (isRack)
				return RackImportLeftColumnTitle;
			else
				return usePlexContainers ? PlexContainerHeader : PlateContainerHeader;
		}

		public static string GetTabHeader(bool usePlexContainers, bool isRack = false)
		{
			if (isRack)
				return RackTabHeader;
			else
				return usePlexContainers ? AnalytesTabHeader : PlateIDsTabHeader;
		}

		public static string GetColumnHeader(bool usePlexContainers, bool isRack = false)
		{
			if (isRack)
				return RackImportLeftColumnTitle;
			else
				return usePlexContainers ? AnalytesImportLeftColumnTitle : PlatesImportLeftColumnTitle;
		}

		public const string AnalyteNamesNotificationText = "Analyte Names";
		public const string ContainerIDsNotificationText = "Container IDs";

		public const string PlateIDsImportTargetName = PlateIDsTabHeader;
		public const string AnalytesImportTargetName = AnalyteNamesNotificationText;

		public static string GetContainerIDsImportTargetName(bool usePlexContainers)
		{
			// There is no rack case here: it yields "Analyte Names" for multiplex and "Plate IDs"
			// otherwise.
			return usePlexContainers ? AnalytesImportTargetName : PlateIDsImportTargetName;
		}

		public static bool TryGetContainerIndexFromId(string id, out Int32 uContainerIndex)
		{
			uContainerIndex = -1;

			if (string.IsNullOrEmpty(id))
				return false;

			if (id.StartsWith(PlateContainerHeader) || id.StartsWith(PlexContainerHeader))
			{
				// The lookbehinds need digits right after the prefix, so "Plate12" gives 12, while
				// "PlateA" or "Analytes" return false with -1. A digit run too long for Int32
				// makes Convert.ToInt32 throw.
				var match = System.Text.RegularExpressions.Regex.Match(id, @"(?<=^Plate)\d+|(?<=^Analyte)\d+");
				if (match.Success)
				{
					uContainerIndex = Convert.ToInt32(match.Value);
					return true;
				}

				return false;
			}
			else
			{
				// Any other non-empty id, such as a rack or batch id, is treated as the single
				// container 1.
				uContainerIndex = 1;
				return true;
			}
		}

		public static string ContainerNameSg(this SupportedMeasurements measurements)
		{
			return ContainerNameSg(measurements.UsePlexContainers, measurements.IsRack);
		}

		public static string ContainerNameSg(bool isMultiplex, bool isRack)
		{
			// Multiplex wins over rack here, so (true, true) gives "analyte".
			if (isMultiplex)
				return "analyte";
			else
				return isRack ? "rack" : "plate";
		}

		public static string ContainerNamePl(bool isMultiplex, bool isRack)
		{
			// The plural is the singular plus "s": "analytes", "racks" or "plates".
			return string.Concat(ContainerNameSg(isMultiplex, isRack), "s");
		}

		public static string ContainerNamePl(this SupportedMeasurements measurements)
		{
			return ContainerNamePl(measurements.UsePlexContainers, measurements.IsRack);
		}

		#endregion
	}
}
