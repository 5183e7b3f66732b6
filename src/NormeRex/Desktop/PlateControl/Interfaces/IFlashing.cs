/*
 * Contract for a type that performs a Flashing action.
 */
namespace NormeRex.Desktop.PlateControl.Interfaces
{
    internal interface IFlashing
    {
        void Flashing();
    }
}
