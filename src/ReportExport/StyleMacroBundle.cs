/*
 * Resolves every key matched by the given key style to a NamedMacro carrying that key, since
 * Contains accepts any key. Enumeration yields no macros, and Dispose releases nothing.
 */
using System;
using System.Collections.Generic;
using NormeRex.Macro;
using NormeRex.PlugIns.Logging;

namespace ReportExport
{
	internal class StyleMacroBundle : MacroBundleBase, IDisposable
	{
		public StyleMacroBundle(IMacroKeyStyle keyStyle) : base(keyStyle)
		{ }

		protected override IEnumerable<IMacro> EnumeratePrivate()
		{
			yield break;
		}

		protected override IMacro Get(string key)
		{
			return CreateMacro(key);
		}

		protected override bool Contains(string key)
		{
			return true;
		}

		private IMacro CreateMacro(string key)
		{
			return new NamedMacro(key);
		}

		public void Dispose()
		{
		}
	}
}
