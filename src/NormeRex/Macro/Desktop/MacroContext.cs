/*
 * Holds an unchanging pair of context types and key style for macro sources, and deriving from
 * MarshalByRefObject lets it be used by reference across application domains.
 */
using System;

namespace NormeRex.Macro.Desktop
{
  public class MacroContext : MarshalByRefObject, IMacroContext
  {
    private readonly MacroContextTypes types;
    private readonly IMacroKeyStyle style;


    public MacroContext(MacroContextTypes types, IMacroKeyStyle style)
    {
      this.types = types;
      this.style = style;
    }


    public MacroContextTypes Types
    {
      get { return this.types; }
    }

    public IMacroKeyStyle Style
    {
      get { return this.style; }
    }
  }
}
