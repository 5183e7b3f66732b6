/*
 * One parameterless operation that starts a calculation and returns nothing to the caller.
 */
namespace NormeRex.PlugIns.Interfaces
{
    public interface ICalculateOperation
    {
        void Calculate();
    }
}
