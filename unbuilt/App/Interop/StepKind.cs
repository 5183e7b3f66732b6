/*
 * Ordered step labels, with Unset as the zero default before any step.
 */
namespace App.Interop
{
    internal enum StepKind
    {
        Unset = 0,
        First = 1,
        Second = 2,
        Third = 3
    }
}
