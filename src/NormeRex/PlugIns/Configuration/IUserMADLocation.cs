/*
 * User MAD settings location with four fixed child locations: Analysis, Explorer, LayoutEditor and
 * QT.
 */
namespace NormeRex.PlugIns.Configuration
{
    public interface IUserMADLocation : IPrimitiveLocation
    {
        IPrimitiveLocation Analysis { get; }
        IPrimitiveLocation Explorer { get; }
        IPrimitiveLocation LayoutEditor { get; }
        IPrimitiveLocation QT { get; }
    }
}
