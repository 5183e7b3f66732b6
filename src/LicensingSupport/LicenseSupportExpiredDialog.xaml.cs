/*
 * Code-behind for the modal dialog shown when product support has expired. The owner assigns the
 * two handler properties before showing it. Each hyperlink click forwards to its handler, and OK
 * closes the dialog with a true result.
 */
namespace LicensingSupport
{
  using System;
  using System.Windows;

  internal partial class LicenseSupportExpiredDialog : Window
  {
    private Action<string> extendLicenseHandler;
    private Action<string> contactSupportHandler;

    public LicenseSupportExpiredDialog ()
    {
      this.InitializeComponent ();
    }

    public Action<string> ExtendLicenseHandler
    {
      get
      {
        return this.extendLicenseHandler;
      }
      set
      {
        this.extendLicenseHandler = value;
      }
    }

    public Action<string> ContactSupportHandler
    {
      get
      {
        return this.contactSupportHandler;
      }
      set
      {
        this.contactSupportHandler = value;
      }
    }

    private void OnExtendLicenseHyperlinkClick (object sender, RoutedEventArgs e)
    {
      Action<string> handler = this.ExtendLicenseHandler;
      // A click on a link whose handler was never assigned does nothing. The handler receives null
      // as its argument.
      if (handler != null)
        handler.Invoke (null);
    }

    private void OnContactSupportHyperlinkClick (object sender, RoutedEventArgs e)
    {
      Action<string> handler = this.ContactSupportHandler;
      if (handler != null)
        handler.Invoke (null);
    }

    private void OnOKButtonClick (object sender, RoutedEventArgs e)
    {
      // Setting DialogResult closes a window opened with ShowDialog, which is how the operator
      // shows this dialog.
      this.DialogResult = new bool?(true);
    }
  }
}
