/*
 * Declares a callback type that receives an AccountNameViewModel and returns nothing.
 */
namespace SecuritySetup
{
    internal delegate void SenderAction(AccountNameViewModel sender);
}
