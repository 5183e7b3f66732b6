/*
 * Holds the actions passed to the invalid-license message box.
 */
namespace LicensingSupport
{
  using System;

  internal sealed class LicenseDialogActions
  {
    internal static Action[] MessageBoxActions;
  }
}
