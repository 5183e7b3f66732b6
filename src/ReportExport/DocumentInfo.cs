/*
 * Wraps report elements and plain names as macros so the macro search can find them in a document.
 * MacroBase fixes every optional macro property to null or false and compares macros by name.
 * NamedMacro uses a given name, while ElementMacro takes its name from the element's Id and keeps
 * the element. Both source classes register their macros under the ReportElements context type,
 * one from elements and one from strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex.Data.Xml;
using NormeRex.Macro;

namespace ReportExport
{

	/// <summary>
	/// Two macros are equal when their names match ignoring case, so "Title" and "title" compare
	/// equal.
	/// </summary>
	internal abstract class MacroBase : IMacro, IEquatable<IMacro>
	{
		// Summary:
		//     Name for this macro.
		//
		public string Name { get; }

		// Summary:
		//     A description of this macro that will appear on help tooltips.
		public string Description => null;

		public bool IsPath => false;

		/// <summary>
		/// Left null, so a ValueReplacer given one of these macros writes an empty string into the
		/// run.
		/// </summary>
		public string Value => null;

		// Summary:
		//     A group name for this macro, or null if it's not applicable.
		public string Group => null;

		protected MacroBase(string name)
		{
			Name = name;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as IMacro);
		}

		public override int GetHashCode()
		{
			return this.Name.GetHashCode();
		}
		public bool Equals(IMacro other)
		{
			if (other == null) return false;
			if (object.ReferenceEquals(other, this)) return true;
			return string.Equals(this.Name, other.Name, StringComparison.OrdinalIgnoreCase);
		}
	}

	internal class NamedMacro : MacroBase
	{
		public NamedMacro(string name) : base(name)
		{
		}
	}

	internal class ElementMacro : MacroBase
	{
		public ElementMacro(BaseReportElementWithId element) : base(element.Id)
		{
			this.Element = element;
		}
		public BaseReportElementWithId Element { get; }
	}

	internal class ElementMacroSource : NormeRex.Macro.Desktop.TypedMacroSourceBase
	{
		public ElementMacroSource(IEnumerable<BaseReportElementWithId> elements, NormeRex.PlugIns.Logging.ILog log) : base(log)
		{
			this.TypesMap[NormeRex.Macro.Desktop.MacroContextTypes.ReportElements] = this.GetFixed(GetFexMacroo(elements));
		}

		private IEnumerable<IMacro> GetFexMacroo(IEnumerable<BaseReportElementWithId> elements)
		{
			return elements.Select((BaseReportElementWithId e) => new ElementMacro(e));
		}
	}

	internal class StringMacroSource : NormeRex.Macro.Desktop.TypedMacroSourceBase
	{
		public StringMacroSource(IEnumerable<string> names, NormeRex.PlugIns.Logging.ILog log) : base(log)
		{
			this.TypesMap[NormeRex.Macro.Desktop.MacroContextTypes.ReportElements] = this.GetFixed(names.Select((string name) => new NamedMacro(name)));
		}
	}
}
