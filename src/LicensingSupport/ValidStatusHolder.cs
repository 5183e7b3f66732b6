/*
 * Holds the message attached to every valid status that Validate returns.
 */
namespace LicensingSupport
{
  internal sealed class ValidStatusHolder
  {
    internal static string ValidStatusMessage;
  }
}
