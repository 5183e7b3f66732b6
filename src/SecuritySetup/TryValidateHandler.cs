/*
 * Validation callback returning success; implementations must assign the errorMessage out
 * parameter.
 */
namespace SecuritySetup
{
    internal delegate bool TryValidateHandler(AccountNameViewModel sender, out string errorMessage);
}
