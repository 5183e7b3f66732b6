/*
 * Runs the desktop licensing workflow on top of an IClientLicensingManagement: it validates,
 * activates, refreshes and deactivates the license, reports problems in a message box or a
 * support-expired dialog, and posts a support-ending warning through the ISaamProvider. The public
 * methods that take an owner window first call EnsureVisualsInitialized, so the management
 * interface is initialized before those calls. Validate produces the ILicenseStatus that
 * DisplayLicenseIssuesMessage consumes. License details are read again from the management object
 * on each call, never stored here.
 */
namespace NormeRex.Desktop.Licensing
{
  using LicensingSupport;
  using NormeRex;
  using NormeRex.Desktop.Licensing.Common;
  using NormeRex.PlugIns.Desktop;
  using NormeRex.PlugIns.Licensing;
  using NormeRex.PlugIns.Logging;
  using NormeRex.PlugIns.Saam;
  using System;
  using System.Diagnostics;
  using System.Windows;

  public class NormeRexDesktopLicenseOperator : ILicenseOperator, ILicenseValidator, ILicenseFeatures
  {
    private const string ExtendSupportUrl = "www.labsoftware.example/extend-support";
    private const string SupportEmail = "support@labsoftware.example";
    private const string SupportExpiringMessageFormat = "Your product support package expires in {0} day(s).\nPlease consider extending your support package to benefit from the latest enhancements, updates and technical support.\nExtend your support at <a>www.labsoftware.example/extend-support</a> or contact <a>support@labsoftware.example</a>.";
    private const string SupportExpiredMessage = "Your product support package has expired.\nPlease consider renewing your support package to benefit from the latest enhancements, updates and technical support.\nExtend your support at <a>www.labsoftware.example/extend-support</a> or contact <a>support@labsoftware.example</a>.";
    private readonly IClientLicensingManagement management;
    private readonly IMessageBoxManager messageBoxManager;
    private readonly ISaamProvider saamProvider;
    private readonly ILog log;
    /// <summary>
    /// Becomes true once the management interface has been initialized. Nothing here resets it, so
    /// initialization succeeds at most once per operator instance.
    /// </summary>
    private bool isVisualsReady;

    public NormeRexDesktopLicenseOperator (IClientLicensingManagement clientLicensingManagement, IMessageBoxManager messageBoxManager, ISaamProvider saamProvider, ILog log)
    {
      if (clientLicensingManagement == null)
        throw new ArgumentNullException ("clientLicensingManagement");
      if (messageBoxManager == null)
        throw new ArgumentNullException ("messageBoxManager");
      this.management = clientLicensingManagement ?? throw new ArgumentNullException ("clientLicensingManagement");
      this.messageBoxManager = messageBoxManager ?? throw new ArgumentNullException ("messageBoxManager");
      this.saamProvider = saamProvider ?? throw new ArgumentNullException ("saamProvider");
      this.log = log ?? throw new ArgumentNullException ("log");
    }

    private IClientLicensingManagement Management
    {
      get
      {
        return this.management;
      }
    }

    private IMessageBoxManager MessageBoxManager
    {
      get
      {
        return this.messageBoxManager;
      }
    }

    private ISaamProvider SaamProvider
    {
      get
      {
        return this.saamProvider;
      }
    }

    private ILog Log
    {
      get
      {
        return this.log;
      }
    }

    private bool IsVisualsReady
    {
      get
      {
        return this.isVisualsReady;
      }
      set
      {
        this.isVisualsReady = value;
      }
    }

    /// <summary>
    /// Shows nothing for a valid status. A support-expired status gets the modal
    /// LicenseSupportExpiredDialog. Any other failure gets an error message box, with fallback text
    /// when the status carries no message.
    /// </summary>
    public void DisplayLicenseIssuesMessage (Window ownerWindow, ILicenseStatus status)
    {
      this.EnsureVisualsInitialized (ownerWindow);

      if (status.IsValid)
        return;
      if (status.IsSupportExpired)
      {
        this.CreateSupportExpiredDialog (ownerWindow).ShowDialog ();
      }
      else
      {
        string message = status.ErrorMessage ?? "The license validation has failed. Please contact your system administrator or support@labsoftware.example.";
        MessageBoxManager.Show (message, "Invalid License", MessageBoxButton.OK, MessageBoxImage.Hand, ownerWindow, LicenseDialogActions.MessageBoxActions);
      }
    }

    /// <summary>
    /// The handlers are created here, so the extend-support handler captures the license details
    /// current when the dialog is built. The nested initializers set the Text of the dialog's two
    /// named text runs to the support URL and the support email.
    /// </summary>
    private LicenseSupportExpiredDialog CreateSupportExpiredDialog (
      Window owner)
    {
      return new LicenseSupportExpiredDialog ()
      {
        Owner = owner,
        ExtendLicenseHandler = this.CreateExtendSupportHandler (),
        ContactSupportHandler = this.CreateContactSupportHandler (),
        expiryTextRun = {
          Text = ExtendSupportUrl
        },
        contactTextRun = {
          Text = SupportEmail
        }
      };
    }

    /// <summary>
    /// There are three outcomes. If management validation fails, the status is invalid and flagged
    /// support-expired only for the SupportExpired error type. If validation passes but no current
    /// license details exist, the status is invalid with a fixed message. Otherwise the status is
    /// valid and carries ValidStatusHolder.ValidStatusMessage, which may be null.
    /// </summary>
    public ILicenseStatus Validate (Window ownerWindow = null)
    {
      this.EnsureVisualsInitialized (ownerWindow);

      ErrorType errorType;
      string errorMessage;
      if (!this.Management.ValidateLicense (ownerWindow, false, out errorType, out errorMessage))
        return new LicenseStatus (false, errorType == ErrorType.SupportExpired, errorMessage);
      if (this.Management.GetCurrentLicenseDetails () == null)
        return new LicenseStatus (false, false, "Failed to recognize the current license.");
      return new LicenseStatus (true, false, ValidStatusHolder.ValidStatusMessage);
    }

    public bool? Activate (Window ownerWindow)
    {
      this.EnsureVisualsInitialized (ownerWindow);
      return this.Management.ActivateLicense (ownerWindow);
    }

    public void Actualize (Window ownerWindow)
    {
      this.EnsureVisualsInitialized (ownerWindow);
      this.Management.ActualizeLicense (ownerWindow);
    }

    public void Deactivate (Window ownerWindow)
    {
      this.EnsureVisualsInitialized (ownerWindow);
      this.Management.DeactivateLicense (ownerWindow);
    }

    /// <summary>
    /// With an owner, InitializeInterface runs synchronously through that window's Dispatcher, on
    /// its thread. Without an owner, it runs on the calling thread. The flag is set only after
    /// initialization returns, so an exception leaves it false and the next call tries again.
    /// </summary>
    private void EnsureVisualsInitialized (Window ownerWindow)
    {
      if (this.IsVisualsReady)
        return;
      if (ownerWindow != null)
        ownerWindow.Dispatcher.Invoke (new Action (this.InitializeInterface));
      else
        this.InitializeInterface ();
      this.IsVisualsReady = true;
    }

    private Action<string> CreateExtendSupportHandler ()
    {
      LicenseDetails licenseDetails = this.GetLicense ();
      // With Features 5 and Serial "ABC", the started target is the support URL constant followed
      // by ".aspx?features=5&sc=ABC".
      return link => Process.Start (string.Format ("{0}.aspx?features={1}&sc={2}", ExtendSupportUrl, licenseDetails.Features, licenseDetails.Serial));
    }

    private Action<string> CreateContactSupportHandler ()
    {
      return link => Process.Start ("mailto:" + SupportEmail);
    }

    public void DisplayUpdateLicensePage ()
    {
      LicenseDetails license = this.GetLicense ();
      this.OpenUpgradePage (license.Features, license.Serial);
    }

    /// <summary>
    /// The feature value and serial go into the query string. A failure to start the browser is
    /// logged and swallowed, so callers never see the exception.
    /// </summary>
    private void OpenUpgradePage (int features, string serial)
    {
      string url = string.Format ("https://www.labsoftware.example/desktop-upgrade.aspx?features={0}&sc={1}", features, serial);
      try
      {
        Process.Start (url);
      }
      catch (Exception ex)
      {
        this.Log.Error ("Failed to open an URI in a browser.", ex);
      }
    }

    /// <summary>
    /// Any existing support-ending notification is removed first, so an outdated warning disappears
    /// or a fresh one replaces it. A new warning appears only when GetSupportExpiryMessage returns
    /// text. Its two link actions build the same handlers the expired dialog uses.
    /// </summary>
    public void DisplayLicenseExpirationMessage ()
    {
      this.SaamProvider.Remove (KnownNotifications.LicenseSupportEndingSoon);
      string message = this.GetSupportExpiryMessage ();
      if (string.IsNullOrEmpty (message))
        return;
      this.SaamProvider.Display (KnownNotifications.LicenseSupportEndingSoon, SaamMessageType.Warning, true, false, message, new LinkAction [2]
      {
        new LinkAction (this.OnExtendSupportLinkClick),
        new LinkAction (this.OnContactSupportLinkClick)
      });
    }

    /// <summary>
    /// Returns null for a missing or invalid license and for a license with no support end date.
    /// Otherwise it counts the days from now to the end date: under 30 gives the expiring text, and
    /// zero or less gives the expired text. For example, 2.3 days rounds up to "expires in 3
    /// day(s)", while exactly 30.0 days returns null.
    /// </summary>
    private string GetSupportExpiryMessage ()
    {
      LicenseDetails license = this.GetLicense ();
      if (license == null || !license.IsValid)
        return null;
      DateTime? supportEndDate = license.SupportEndDate;
      if (supportEndDate.HasValue)
      {
        double daysLeft = supportEndDate.Value.Subtract (DateTime.Now).TotalDays;
        if (daysLeft < 30.0)
          return daysLeft <= 0.0 ? SupportExpiredMessage : string.Format (SupportExpiringMessageFormat, (int) Math.Ceiling (daysLeft));
      }
      return null;
    }

    /// <summary>
    /// LicenseAdapter throws ArgumentNullException when no current license details exist.
    /// </summary>
    public ILicense GetCurrentLicense ()
    {
      return new LicenseAdapter (this.Management.GetCurrentLicenseDetails ());
    }

    protected LicenseDetails GetLicense ()
    {
      return this.Management.GetCurrentLicenseDetails ();
    }

    /// <summary>
    /// The enum value is passed on as its integer feature id.
    /// </summary>
    public bool HasFeature (Features featureId)
    {
      return this.Management.CurrentLicenseHasFeature ((int) featureId);
    }

    public bool HasFeature (string featureName)
    {
      return this.Management.CurrentLicenseHasFeature (featureName);
    }

    private void InitializeInterface ()
    {
      this.Management.InitializeInterface ();
    }

    /// <summary>
    /// A new handler is built on each click, so it uses the license details current at click time.
    /// </summary>
    private void OnExtendSupportLinkClick (string link)
    {
      Action<string> handler = this.CreateExtendSupportHandler ();
      handler (link);
    }

    private void OnContactSupportLinkClick (string link)
    {
      Action<string> handler = this.CreateContactSupportHandler ();
      handler (link);
    }
  }
}
