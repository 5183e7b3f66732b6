/*
 * Holds an import script path plus an optional flag for using the first compatible script, and
 * converts both to and from one comma-separated string; the output of ToString is accepted back by
 * Parse.
 */
using System;
using System.Linq;

namespace NormeRex.ImportMethods
{
	/// <summary>
	/// MIS configuration encapsulator.
	/// </summary>
	public class MISConfig
	{
		private readonly string _importScriptFilePath;
		private readonly bool _useFirstCompatibleScript;

		/// <summary>
		/// Token that ToString writes after the path and that Parse looks for among the extra
		/// parts.
		/// </summary>
		private const string RACK_USE_FIRSTCOMPATIBLESCRIPT = "rack";

		public MISConfig(string importScriptFilePath, bool useFirstCompatibleScript = false)
		{
			_importScriptFilePath = importScriptFilePath;
			_useFirstCompatibleScript = useFirstCompatibleScript;
		}

		public string ImportScriptFilePath { get { return _importScriptFilePath; } }

		public bool UseFirstCompatibleScript { get { return _useFirstCompatibleScript; } }

		/// <summary>
		/// Returns a string representation of this configuration.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return $"{ImportScriptFilePath}{(!UseFirstCompatibleScript ? "" : "," + RACK_USE_FIRSTCOMPATIBLESCRIPT)}";
		}

		/// <summary>
		/// Parses a string into a MISConfig.
		/// </summary>
		/// <param name="config"></param>
		/// <returns></returns>
		public static MISConfig Parse(string config)
		{
			if (config == null)
				return new MISConfig("");

			var parts = config.Split(',');
			var importScriptFilePath = parts[0];
			// Only the parts after the path count, compared case-insensitively, so "a.mis,RACK"
			// yields true while "rack" on its own is taken as the path.
			var useFirstCompatibleScript = parts.Length > 1 &&
				parts.Skip(1).Contains(RACK_USE_FIRSTCOMPATIBLESCRIPT, StringComparer.OrdinalIgnoreCase);
			return new MISConfig(importScriptFilePath, useFirstCompatibleScript);
		}
	}
}
