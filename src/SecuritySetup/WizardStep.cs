/*
 * Names three ordered wizard steps, stored as ints 0 through 2.
 */
namespace SecuritySetup
{
    internal enum WizardStep : int
    {
        Initial = 0,
        Middle = 1,
        Final = 2,
    }
}
