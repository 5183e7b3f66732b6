/*
 * A class exposed to COM that picks a licensing configuration from a product code and then passes
 * license validation, activation, deactivation, feature checks and detail display on to a
 * ClientLicensingManagement instance. Init must run once before anything else. Each of the other
 * methods reaches the instance through the Licensing property, which throws until IsInit is true.
 * Activation and deactivation results are turned from a nullable bool into an int so COM callers
 * get a plain value.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using NormeRex.Desktop.Licensing;

namespace LNet
{
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("A732FC7D-3531-4843-992A-21CDD78C1FBF")]
    public class MantaSerial
    {
        #region Private Fields
        /// <summary>
        /// Set only by Init and read only through Licensing.
        /// </summary>
        private ClientLicensingManagement _licensing;
        private bool _isInit;
        #endregion

        public bool IsInit
        {
            get { return _isInit; }
            set
            { _isInit = value; }
        }

        #region Public Methods

        public ClientLicensingManagement Licensing
        {
            get
            {
                // Guards every forwarding method, so calling any of them before a successful Init
                // fails here instead of on a null instance.
                if (!IsInit)
                    throw new InvalidProgramException("Init has not been called");
                return _licensing;
            }
        }
        public void Init(string productCode)
        {
            string productId;
            string productName;
            string[] features;
            // A second Init throws rather than replacing the existing licensing instance.
            if (IsInit ) throw new InvalidProgramException();

            // Only two codes are known. Any other value, including null, reaches the default
            // branch and throws before any licensing work starts.
            switch (productCode)
            {
                case "WorkOutPlus":
                    productId = "<workout-plus-product-id>";
                    productName = "WorkOut Plus";
                    // Both products get the same two feature names and differ only in id and
                    // display name.
                    features = new[] { "Enhanced Security", "Upgrade from 2.x" };
                    break;
                case "WorkOutPlusMMD":
                    productId = "<workout-plus-mmd-product-id>";
                    productName = "WorkOut Plus MMD";
                    features = new[] { "Enhanced Security", "Upgrade from 2.x" };
                    break;

                default:
                    throw new NotImplementedException();
            }

            try
            {
                _licensing = ClientLicensingManagement.GetLicensingForApplication(new ClientLicensingConfiguration(productId, productName, features)
                {
                    IsSubscriptionActivationAllowed = false,
                    DisableInternetAccess = false,
                    SupportEmail = "support@vendor.example"
                });

            }
            catch (NullReferenceException ex)
            {
                //System.NullReferenceException: Object reference not set to an instance of an object.
                //    at WpfLicenseValidation..ctor()

                if (ex.StackTrace.Contains("WpfLicenseValidation..ctor"))
                {
                    // The failure is shown to the user instead of being thrown. IsInit stays
                    // false, so Licensing keeps throwing and Init may be called again.
                    System.Windows.Forms.MessageBox.Show("A system update is required.  Please install the latest version of Microsoft's .NET framework (v.4.5.2 or later) and try again.", "System Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    IsInit = false;
                    return;
                }
                // A NullReferenceException raised anywhere else is rethrown with its original
                // stack.
                throw;
            }catch (Exception ex)
            {
                // The text reads as the exception type, then the message, then the stack trace,
                // because of the argument order in the format string.
                System.Windows.Forms.MessageBox.Show(string.Format("{2} {0} {1}", ex.Message, ex.StackTrace, ex.GetType()), "MantaSerial Init Failure");
            }

            IsInit = true;
        }

        public bool ValidateLicenseWithErrorMsgBox()
        {
            return Licensing.ValidateLicense(null, true);
        }
        public string ValidateLicense(bool handleRegistration)
        {
            handleRegistration = false;
            // Success gives an empty string. Failure gives the message text from the licensing
            // call, so callers can test for an empty string.
            if(Licensing.ValidateLicense(null, handleRegistration, out ErrorType errorType, out string message))
                return "";

            return message;
        }
        public int ActivateLicense(object hWndParent)
        {
            return NullableToIntReturn(Licensing.ActivateLicense(null));
        }
        public int DeactivateLicense(object hWndParent)
        {
            return NullableToIntReturn(Licensing.DeactivateLicense(null));
        }

        public bool HasFeature(int feature)
        {
            return Licensing.CurrentLicenseHasFeature(feature);
        }
        public bool HasEnhancedSecurity()
        {
            return Licensing.CurrentLicenseHasFeature(1);
        }
        public bool IsUpgradeFrom2x()
        {
            return Licensing.CurrentLicenseHasFeature(2);
        }

        public void ShowCurrentLicenseDetails(object hWndParent)
        {
            Licensing.ShowCurrentLicenseDetails(null);
        }
        /// <summary>
        /// Maps true to 1, false to 0 and null to -1. For example, an activation that returns null
        /// reaches the COM caller as -1.
        /// </summary>
        private static int NullableToIntReturn(bool? result)
        {
            if (result == true)
            {
                return 1;
            }
            else if (result == false)
            {
                return 0;
            }
            else if (result == null)
            {
                return -1;
            }
            throw new InvalidProgramException();
        }
        #endregion
    }
}
