/*
 * Declares a contract for types that expose a single Flashing operation.
 */
namespace WPFPlateControl.Interfaces
{
    interface IFlashing
    {
        void Flashing();
    }
}
