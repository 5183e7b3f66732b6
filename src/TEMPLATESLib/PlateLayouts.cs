using System.Runtime.InteropServices;

namespace TEMPLATESLib
{
	/// <summary>
	/// The plate layouts' coclass interface, as the legacy software's type library names it: what
	/// ITemplate.PlateLayouts returns (its members are IPlateLayouts').
	/// </summary>
	[Guid("F1E448C0-273E-11D4-834D-0050DAE00239")]
	[ComImport]
	public interface PlateLayouts : IPlateLayouts
	{
	}
}
