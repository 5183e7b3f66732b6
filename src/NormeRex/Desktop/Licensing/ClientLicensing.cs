/*
 * Activates, validates, refreshes, deactivates and describes the application's license through
 * CryptoLicensing, and calls a licensing web service for registration and serial status. Each
 * operation gets a freshly loaded ExtendedCryptoLicense from GetCryptoLicense and disposes it in a
 * finally block, so no license object is kept between calls. State that lasts across calls lives
 * in LocalSettings: the deactivation code, the activation date and the registration-link flag. Web
 * calls go through PerformPost, and the replies are unwrapped from a ServiceResponse envelope.
 * Most public methods log exceptions and report failure as an error string (null means success),
 * or as null or false.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Security;
using System.Text;
using System.Text.RegularExpressions;
using LogicNP.CryptoLicensing;
using NormeRex.Desktop.Licensing.Annotations;
using NormeRex.Desktop.Licensing.Common;
using Newtonsoft.Json;

namespace NormeRex.Desktop.Licensing
{
    internal class ClientLicensing : IClientLicensing
    {
        /// <summary>
        /// Copied from the settings once, in the constructor, so later changes to the settings'
        /// URIs are not seen by these web calls or generated links.
        /// </summary>
        private readonly string _licensingWebServiceUri;
        private readonly string _licensingManagementServiceUri;
        private readonly LocalSettings _settings;
        private readonly ClientLicensingConfiguration _configuration;

        public bool DisableInternetAccess
        {
            get { return _settings.DisableInternetAccess; }
        }

        public IEnumerable<LicenseType> AvailableActivationTypes { get; private set; }

        private Guid ApplicationId
        {
            get { return _configuration.ApplicationId; }
        }

        public LocalSettings Settings
        {
            get { return _settings; }
        }

        public ClientLicensing(ClientLicensingConfiguration configuration)
        {
            _configuration = configuration;
            _settings = new LocalSettings(configuration);
            // Each flag's position in the array is cast straight to LicenseType: the serial flag
            // at index 0 becomes value 0 and the subscription flag at index 1 becomes value 1.
            // Only enabled flags are kept. With serial false and subscription true, the result
            // holds only (LicenseType)1.
            AvailableActivationTypes = new[] {configuration.IsSerialActivationAllowed, configuration.IsSubscriptionActivationAllowed}
                .Select((flag, i) => new {flag, lt = (LicenseType) i})
                .Where(obj => obj.flag)
                .Select(obj => obj.lt)
                .ToArray();

            _licensingWebServiceUri = _settings.LicenseWebServiceUri;
            _licensingManagementServiceUri = _settings.LicenseWebsiteUri;

            Log.Write.Debug(@"Application licensing core is started with the following settings:");
            Log.Write.Debug(@"DisableInternetAccess: " + configuration.DisableInternetAccess);
            Log.Write.Debug(@"IsSerialActivationAllowed: " + configuration.IsSerialActivationAllowed);
            Log.Write.Debug(@"IsSubscriptionActivationAllowed: " + configuration.IsSubscriptionActivationAllowed);
            Log.Write.Debug(@"CurrentUserRunOnly: " + configuration.CurrentUserRunOnly);
            Log.Write.Debug(@"LicensingWebServiceUri: " + _licensingWebServiceUri);
            Log.Write.Debug(@"LicensingManagementServiceUri: " + _licensingManagementServiceUri);
        }

        /// <summary>
        /// Returns null when the stored license has no code or no user data, and also when loading
        /// throws. It opens and disposes its own license object, separate from any license the
        /// caller holds.
        /// </summary>
        public LicenseType? GetCurrentLicenseType()
        {
            CryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();
                if (string.IsNullOrEmpty(cl.LicenseCode) || string.IsNullOrEmpty(cl.UserData))
                    return null;

                // A non-empty "serial" field in the user data marks a serial activation. Anything
                // else with a code and user data counts as a subscription.
                return string.IsNullOrEmpty(cl.GetUserDataFieldValue("serial", "#")) ? LicenseType.Subscription : LicenseType.Serial;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"GetCurrentLicenseType failed.", ex);
                // This is null, so callers cannot tell a failure from "no license".
                return default(LicenseType?);
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }


        /// <summary>
        /// Posts the email and application id and unwraps the reply. An error, an empty value, or
        /// disabled internet access (which yields a synthetic error) gives false with nothing
        /// changed. Otherwise HideRegistrationLink is set from the server's answer, and the
        /// caller's registrationDetails object is filled in place only when the user is registered.
        /// </summary>
        public bool CheckRegistrationOnServer(string email, RegistrationDetails registrationDetails)
        {
            try
            {
                var query = WebHttpMessageHelper.Serialize(new { email, applicationId = _configuration.ApplicationId });
                var result = PerformPost<RegistrationDetails>(_licensingWebServiceUri + "GetRegistrationDetails", query, "Network access is disabled.");
                var res = WebHttpMessageHelper.ParseWrappedObject<ServiceResponse<RegistrationDetails>>(result);
                if (res.Error != null || res.Value == null) return false;

                var isRegistered = RegistrationDetails.IsRegistered(res.Value);
                _settings.HideRegistrationLink = isRegistered;
                if (isRegistered)
                {
                    registrationDetails.UserName = res.Value.UserName;
                    registrationDetails.Company = res.Value.Company;
                    registrationDetails.Country = res.Value.Country;
                }
                return isRegistered;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"CheckRegistrationOnServer failed.", ex);
                return false;
            }
        }

        /// <summary>
        /// For a subscription, the stored code is first replaced with the server's refreshed code
        /// and saved, and only then validated. If saving fails, that error is returned without
        /// validating. The return is null on success, otherwise an error message.
        /// </summary>
        public string TryValidateCurrentLicense()
        {
            ExtendedCryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                string errorMessage = null;
                var ltype = GetCurrentLicenseType();
                if (ltype == LicenseType.Subscription)
                {
                    // RefreshSubscriptionLicense falls back to the currently stored key when the
                    // request fails, so validation still runs against the old key.
                    var actualLicenseCode = RefreshSubscriptionLicense();
                    cl.LicenseCode = actualLicenseCode;
                    if (!TrySaveLicenseKeyInRegistry(cl, out errorMessage))
                        return errorMessage;
                }

                return !TryValidateCurrentLicenseImpl(cl, out errorMessage) ? errorMessage : null;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"TryValidateCurrentLicense failed.", ex);
                return ex.Message;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Persists the license through Save() and turns a failure into a user-facing message. The
        /// added hint depends on the SystemConfigHelper OS check. The result is true exactly when
        /// no message was set.
        /// </summary>
        private static bool TrySaveLicenseKeyInRegistry(ExtendedCryptoLicense license, out string errorMessage)
        {
            errorMessage = null;
            Log.Write.Debug("Saving license key in the OS registry...");
            if (!license.Save())
            {
                errorMessage = "License code is correct but could not be saved on this PC.";
                if (SystemConfigHelper.IsWin7X64NoServicePackSystem())
                {
                    errorMessage += "\nPlease re-launch application using \"Run as administrator\" option and try again.";
                }
                else
                {
                    errorMessage += " Please ensure you have enough permission to perform this operation.";
                }
            }
            return errorMessage == null;
        }

        /// <summary>
        /// The checks run in order, and the first one that fails sets the message: an empty license
        /// code, then a status other than Valid, then the user-data field keyed by the application
        /// id, which must parse to an integer of at least 1. For example, "2" passes, while "0",
        /// "abc" or a missing field gives "not applicable".
        /// </summary>
        private bool TryValidateCurrentLicenseImpl(ExtendedCryptoLicense license, out string errorMessage)
        {
            errorMessage = null;
            Log.Write.DebugFormat(@"License validation for application ({0})...
License key: {1}
User data: {2}", ApplicationId, license.LicenseCode, license.UserData);

            if (string.IsNullOrEmpty(license.LicenseCode))
            {
                errorMessage = @"License was not found for current application.";
            }
            else if (license.Status != LicenseStatus.Valid)
            {
                errorMessage = license.GetStatusCodeAsErrorMessage();
            }
            else
            {
                var licensedApps = license.GetUserDataFieldValue(ApplicationId.ToString(), "#");
                var licensedAppsCount = 0;
                if (!int.TryParse(licensedApps, out licensedAppsCount) || licensedAppsCount < 1)
                {
                    errorMessage = @"The license is not applicable for current application.";
                }
            }

            var success = string.IsNullOrEmpty(errorMessage);
            Log.Write.Debug("License validation completed " + (success ? "successfully" : "with error: " + (errorMessage)));
            return success;
        }

        /// <summary>
        /// Online serial activation. It pings the service first, then requests a license for the
        /// serial with user data holding the application id, email and timestamp. A "STATIC" reply
        /// returns true at once with isStatic set, without error checks or saving. Otherwise any
        /// error embedded in the returned code, or a Failed or NotASerial result, becomes the
        /// message. Only a clean result is saved and stamped with the activation date.
        /// </summary>
        public bool TryActivateSerialLicense(string serial, string email, out bool isStatic, out string errorMessage)
        {
            errorMessage = null;
            isStatic = false;

            ExtendedCryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                var pingErr = cl.PingLicenseService();
                if (pingErr != null)
                {
                    errorMessage = "The web service cannot be reached at " + _licensingWebServiceUri +
                                   ". \n\nIf the internet is not available or restricted from this PC, please go back and uncheck the “Use internet connection for activation” option and try again."; 
                    return false;
                }

                // TimeStamp is DateTime.ToBinary of the UTC time. GetCurrentLicenseDetails
                // converts it back with DateTime.FromBinary, and GetDeactivationQuery sends its
                // raw bytes.
                var userData = new UserData { ApplicationId = ApplicationId, Email = email, TimeStamp = DateTime.UtcNow.ToBinary() };
                Log.Write.DebugFormat(@"Serial activation will be requested with:
serial: {0}
user data: {1}", serial, userData);

                var result = cl.GetLicenseFromSerial(serial, userData.ToString());
                var licenseKey = cl.LicenseCode;

                Log.Write.DebugFormat(@"The activation is completed with result ""{0}""
License key returned: {1}", result, licenseKey);

                if (licenseKey == "STATIC")
                {
                    isStatic = true;
                    return true;
                }

                // The deactivation code is cleared only when the returned code carries no embedded
                // error, before the serial result is examined.
                errorMessage = licenseKey.GetInResponseError();
                if (errorMessage == null)
                {
                    // Cleaning deactivation code is required in case of admin updating serial license
                    _settings.DeactivationCode = "";

                    switch (result)
                    {
                        case SerialValidationResult.Success:
                            break;
                        case SerialValidationResult.Failed:
                            errorMessage = cl.GetStatusCodeAsErrorMessage();
                            break;
                        case SerialValidationResult.NotASerial:
                            errorMessage = @"The provided serial code is not valid. Please check serial code and try again.";
                            break;
                    }
                }

                if (errorMessage == null)
                {
                    if (!TrySaveLicenseKeyInRegistry(cl, out errorMessage))
                        return false;

                    _settings.ActivationDate = DateTime.Now;
                    Log.Write.Info(@"Serial license is activated online.");
                    return true;
                }

                return false;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"TryActivateSerialLicense failed.", ex);
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Returns the server's status for a serial, or null when the reply has an error, internet
        /// access is disabled, or anything throws.
        /// </summary>
        public SerialStatus GetSerialStatus(string serial)
        {
            try
            {
                var query = WebHttpMessageHelper.Serialize(new { serial });
                var result = PerformPost<object>(_licensingWebServiceUri + "GetSerialStatus", query, "Network access is disabled.");
                var parsed = WebHttpMessageHelper.ParseWrappedObject<ServiceResponse<SerialStatus>>(result);
                var error = parsed.Error;
                if (!string.IsNullOrEmpty(error))
                {
                    return null;
                }

                return parsed.Value;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"GetSerialStatus failed.", ex);
                return null;
            }
        }

        /// <summary>
        /// Sends the credentials, application id and this machine's code. The license key in the
        /// reply goes through TryActivateManually, so it is validated and saved exactly as a
        /// hand-entered key would be. A server error string is returned unchanged.
        /// </summary>
        public string TryActivateSubscriptionLicense(string username, string password)
        {
            CryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                var credentials = new CredentialsWith<Guid, string>
                {
                    Credentials = new UserCredentials(username, password), 
                    Data1 = ApplicationId, 
                    Data2 = cl.GetLocalMachineCodeAsString() 
                };
                var query = WebHttpMessageHelper.SerializeWrap(credentials);
                var result = PerformPost<string>(_licensingWebServiceUri + "ActivateSubscriptionLicense", query, "Network access is disabled.");
                var licenseKeyWrapper = WebHttpMessageHelper.ParseWrappedObject<ServiceResponse<string>>(result);
                if (!string.IsNullOrEmpty(licenseKeyWrapper.Error))
                {
                    return licenseKeyWrapper.Error;
                }

                var res = TryActivateManually(licenseKeyWrapper.Value);
                return res;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"TryActivateSubscriptionLicense failed.", ex);
                return ex.Message;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Asks the server for a current key for the stored key and machine code. Because
        /// licenseKey is read before the request, a failure after loading returns the stored key. A
        /// failure while loading returns null.
        /// </summary>
        private string RefreshSubscriptionLicense()
        {
            String licenseKey = null;
            CryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();
                licenseKey = cl.LicenseCode;
                var refreshRequest = new RefreshLicenseRequest
                {
                    LicenseKey = licenseKey, 
                    MachineCode = cl.GetLocalMachineCodeAsString()
                };
                var query = WebHttpMessageHelper.SerializeWrap(refreshRequest);
                var result = PerformPost<string>(_licensingWebServiceUri + "RefreshSubscriptionLicense", query, "Network access is disabled.");
                var licenseKeyRefreshed = WebHttpMessageHelper.ParseWrappedObject<string>(result);
                return licenseKeyRefreshed;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"RefreshSubscriptionLicense failed.", ex);
                return licenseKey;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Validates and saves a license key given by the user or by the subscription flow. It
        /// returns null on success, or an error message.
        /// </summary>
        public string TryActivateManually(string licenseKey)
        {
            ExtendedCryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                // The pattern is not anchored, so it matches anywhere in the input: six groups of
                // five uppercase letters or digits, each followed by a hyphen, then one more such
                // character and "ZZZZ", as in ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-ABCDE-AZZZZ. A null
                // key makes Regex.IsMatch throw, which ends in the generic failure message.
                if (Regex.IsMatch(licenseKey, @"([A-Z0-9]{5}-){6}[A-Z0-9]ZZZZ"))
                {
                    return "A serial code has been provided where a license key was expected. If you do not yet have a license key then please go back and select the serial code option. Alternatively, please supply your provided license key here.";
                }


                // The new code is set on the loaded license and validated before Save, so a key
                // that fails validation is never persisted.
                cl.LicenseCode = licenseKey;

                string errorMessage;
                if (!TryValidateCurrentLicenseImpl(cl, out errorMessage))
                {
                    return errorMessage;
                }

                if (!TrySaveLicenseKeyInRegistry(cl, out errorMessage))
                    return errorMessage;

                _settings.DeactivationCode = "";
                _settings.ActivationDate = DateTime.Now;
                Log.Write.Info(@"Serial license is activated successfully.");
                return null;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"TryActivateManually failed.", ex);
                return @"License activation failed. " + ex.Message;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Builds the offline activation link. The serial is reduced by GetShortForm and decoded
        /// from Base32 into bytes, then packed with the machine code and UTF-8 user data. The
        /// request is serialized to Base64, made URL-safe, and appended after "a/" to the
        /// management site URI. Empty arguments or any failure return null.
        /// </summary>
        public string GetActivationUri([NotNull] string serial, string email)
        {
            if (string.IsNullOrEmpty(serial) || string.IsNullOrEmpty(email)) 
            {
                Log.Write.ErrorFormat("GetActivationUri method parameter(s) are not valid: serial: {0}; email: {1}", serial, email);
                return null;
            }

            CryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();
                var userData = new UserData { ApplicationId = ApplicationId, 
                    Email = email, TimeStamp = DateTime.UtcNow.ToBinary() };
                Log.Write.Debug(@"Activation URI user data: " + userData);

                var req = new ActivationRequest
                {
                    Serial = cl.DecodeFromBase32String(Base32CodesHelper.GetShortForm(serial)),
                    MachineCode = cl.GetLocalMachineCode(),
                    UserData = Encoding.UTF8.GetBytes(userData.ToString())
                };
                Log.Write.Debug(@"Activation URI query object is created (byte array).");

                var body = ActivationRequest.SerializeRequest(req);
                Log.Write.Debug(@"Base64 query: " + body);
                
                var parameter = SafeUrlHelper.ConvertBase64ToSafeUrl(body);
                Log.Write.Debug(@"MVC-safe query: " + body);

                var ret = string.Format(_licensingManagementServiceUri + "a/{0}", parameter);

                Log.Write.DebugFormat(@"Activation URI was generated with parameter: {0}", parameter);

                return ret;
            }
            catch (Exception ex)
            {
                Log.Write.Error(string.Format(@"Activation URI was not generated for serial code ({0}) and email ({1}) due to an internal error.", 
                    serial, email), ex);
                return null;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Gathers license and configuration data for display. If the user data does not parse, a
        /// default UserData is used, so Email, Serial and TimeStamp come from its defaults.
        /// GetCurrentLicenseType loads its own license object. Returns null if anything throws.
        /// </summary>
        public LicenseDetails GetCurrentLicenseDetails()
        {
            ExtendedCryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                // Parsing user data
                UserData userData;
                if (!UserData.TryParse(cl.UserData, out userData))
                    userData = new UserData();
                var timeStamp = DateTime.FromBinary(userData.TimeStamp);

                var ret = new LicenseDetails
                {
                    ApplicationId = ApplicationId,
                    ApplicationName = _configuration.ApplicationName,
                    FeatureNames = _configuration.Features.ToArray(),
                    LicenseType = GetCurrentLicenseType(),
                    LicenseStatus = cl.GetStatusCodeAsString(),
                    Email = userData.Email,
                    Serial = userData.Serial,
                    ActivationDate = cl.Status == (LicenseStatus) 4 ? (DateTime?) null : (DateTime?) timeStamp,
                    IsValid = cl.Status == LicenseStatus.Valid,
                    ExpirationDate = !cl.HasDateExpires ? (DateTime?) null : (DateTime?) cl.DateExpires,
                    UsageDays = !cl.HasMaxUsageDays ? (int?) null : (int?) cl.MaxUsageDays,
                    UsageDaysLeft = (int) cl.RemainingUsageDays,
                    Features = (Int32) cl.Features, 
                    SupportEmail = _configuration.SupportEmail
                };
                return ret;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"GetCurrentLicenseDetails failed.", ex);
                return null;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Stays true until a registration check or a successful save has set HideRegistrationLink.
        /// </summary>
        public bool GetIsRegistrationDesirable()
        {
            var userRegistered = _settings.HideRegistrationLink;
            return !userRegistered;
        }

        public string DeactivateLicenseLocally()
        {
            string errorMessage;
            if (!DeactivateLocallyImpl(out errorMessage))
            {
                return errorMessage;
            }
            return null;
        }

        /// <summary>
        /// Only serial licenses qualify. GetDeactivationQuery deactivates the license locally
        /// before anything is sent. That is why the WebException message says the license is
        /// already deactivated on this machine, and why disabled internet access returns its error
        /// after the local deactivation. The stored deactivation code is cleared only when the
        /// server reports no error.
        /// </summary>
        public string DeactivateLicenseOnServer()
        {
            if (GetCurrentLicenseType() != LicenseType.Serial)
                return @"Your license does not support this type of deactivation.";

            try
            {
                var deactivationQuery = GetDeactivationQuery();
                // The serialized query passes through ConvertSafeUrlToBase64 and is JSON-wrapped
                // before posting.
                var body = SafeUrlHelper.ConvertSafeUrlToBase64(deactivationQuery);
                var query = WebHttpMessageHelper.SerializeWrap(body);
                var result = PerformPost<object>(_licensingWebServiceUri + "DeactivateLicense", query, "Network access is disabled.");
                var error = WebHttpMessageHelper.ParseWrappedObject<ServiceResponse<object>>(result).Error;
                if (string.IsNullOrEmpty(error))
                {
                    _settings.DeactivationCode = "";
                    Log.Write.Info(@"Serial license is deactivated online.");
                    return null;
                }
                return error;
            }
            catch (System.Net.WebException ex)
            {
                Log.Write.Error(@"DeactivateLicenseOnServer failed.", ex);
                return
                    @"Your license is deactivated on this machine. However, the web service cannot be reached at " + _settings.LicensingServiceHost +
                    ".\n\nPlease go back and uncheck the “Use internet connection for deactivation” option and try again. Otherwise you will not able to transfer the license to another system.";
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"DeactivateLicenseOnServer failed.", ex);
                return ex.Message;
            }
        }

        /// <summary>
        /// Also deactivates the license locally, through GetDeactivationQuery. The query is made
        /// URL-safe and appended after "d/" to the management site URI. On failure it returns null,
        /// with the message in errorMessage.
        /// </summary>
        public string GetDeactivationUri(out string errorMessage)
        {
            errorMessage = null;
            try
            {
                var deactivationQuery = GetDeactivationQuery();
                var parameter = SafeUrlHelper.ConvertBase64ToSafeUrl(deactivationQuery);
                var ret = string.Format(_licensingManagementServiceUri + "d/{0}", parameter);
                return ret;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"GetDeactivationUri failed.", ex);
                errorMessage = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Throws LicensingException instead of returning an error, so both callers depend on their
        /// catch blocks. Local deactivation runs before the license is reloaded. The reloaded user
        /// data must still parse, because the serial and timestamp sent to the server come from it.
        /// </summary>
        private string GetDeactivationQuery()
        {
            if (GetCurrentLicenseType() != LicenseType.Serial)
                throw new LicensingException(@"This license type does not support manual deactivation. Only serial licenses can be deactivated.");

            // deactivating the locally first to save serial count in server
            string errorMessage;
            if (!DeactivateLocallyImpl(out errorMessage))
                throw new LicensingException(errorMessage);

            CryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();

                // Parsing user data
                UserData userData;
                if (!UserData.TryParse(cl.UserData, out userData))
                    throw new LicensingException("The license is corrupted and could not be deactivated. Please contact a support team at " + _configuration.SupportEmail);

                var serial = cl.DecodeFromBase32String(userData.Serial);
                // BitConverter.GetBytes writes the long in the machine's byte order.
                var timestamp = BitConverter.GetBytes(userData.TimeStamp);

                var req = new DeactivationRequest
                {
                    MachineCode = cl.GetLocalMachineCode(),
                    Serial = serial, 
                    TimeStamp = timestamp
                };

                var ret = DeactivationRequest.Serialize(req);
                return ret;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Shared by the local, online and URI deactivation paths. It stores the code returned by
        /// DeactivateLocally in settings and returns false with a message when none is produced.
        /// </summary>
        private bool DeactivateLocallyImpl(out string errorMessage)
        {
            errorMessage = null;
            ExtendedCryptoLicense cl = null;
            try
            {
                cl = GetCryptoLicense();
                // When the status has this flag bit set, success is returned at once:
                // DeactivateLocally is not called and the stored deactivation code is left as it
                // is.
                if (((int) cl.Status & 262144) > 0) return true;

                var deactivationCode = cl.DeactivateLocally();
                // A null code means failure. The message starts from the license status text and
                // adds an OS-dependent hint.
                if (deactivationCode == null)
                {
                    errorMessage = cl.GetStatusCodeAsErrorMessage();
                    if (SystemConfigHelper.IsWin7X64NoServicePackSystem())
                    {
                        errorMessage += @"Please re-launch application using ""Run as administrator"" option and try again.";
                    }
                    else
                    {
                        errorMessage += "The license cound not be deactivated.";
                    }
                    return false;
                }

                // This code stays in settings until an online deactivation or a later activation
                // clears it.
                _settings.DeactivationCode = deactivationCode;
                Log.Write.Info(@"Serial license is locally deactivated.");

                return true;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"DeactivateLocallyImpl failed.", ex);
                errorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (cl != null) cl.Dispose();
            }
        }

        /// <summary>
        /// Stamps the application id onto the caller's object before posting. When the reply
        /// carries no error, HideRegistrationLink is set from the details that were sent, not from
        /// the server's data. Returns null on success.
        /// </summary>
        public string SaveRegistrationDetails(RegistrationDetails registrationDetails)
        {
            try
            {
                registrationDetails.ApplicationId = ApplicationId;

                var query = WebHttpMessageHelper.SerializeWrap(registrationDetails);
                var result = PerformPost<ServiceResponse<object>>(_licensingWebServiceUri + "SaveRegistrationDetails", query, "Network access is disabled.");
                // This reply is read with ParseObject, while the other service calls use
                // ParseWrappedObject.
                var error = WebHttpMessageHelper.ParseObject<ServiceResponse<object>>(result).Error;
                if (string.IsNullOrEmpty(error))
                {
                    _settings.HideRegistrationLink = RegistrationDetails.IsRegistered(registrationDetails);
                }

                return error;
            }
            catch (Exception ex)
            {
                Log.Write.Error(@"SaveRegistrationDetails failed.", ex);
                return @"registration failed. " + ex.Message;
            }
        }

        /// <summary>
        /// Each call creates and loads a new license object that the caller must dispose. The
        /// storage location is set by UpdateRegistryPath from the application id and the
        /// current-user flag, and it must be set before Load, which reads from it.
        /// </summary>
        private ExtendedCryptoLicense GetCryptoLicense()
        {
            var ret = new ExtendedCryptoLicense("AMAAMACbs4oybPAbNqkj+YQzRYWhSjtzBmS5WN5jSn0qd57Bcdpw6PZXCFiXXceJCdt0SDUDAAEAAQ==", _configuration)
            {
                LicenseServiceURL = _licensingWebServiceUri,
                StorageMode = (LicenseStorageMode) 2,
            };
            ret.UpdateRegistryPath(ApplicationId, _configuration.CurrentUserRunOnly);
            ret.Load();
            return ret;
        }

        /// <summary>
        /// When internet access is disabled, no request is made. Instead it returns JSON shaped as
        /// {"d": ServiceResponse with Error set}, so callers that unwrap the reply see the fallback
        /// as a server error. T only types that envelope. Otherwise the body is POSTed as JSON with
        /// WebClient, and failures are logged and rethrown to the caller.
        /// </summary>
        private string PerformPost<T>(string uri, string body, string errorFallback = "Network access is disabled.")
        {
            if (DisableInternetAccess)
            {
                return WebHttpMessageHelper.Serialize(new { d = new ServiceResponse<T> { Error = errorFallback } });
            }

            try
            {
                using (var client = new System.Net.WebClient())
                {
                    client.Headers[System.Net.HttpRequestHeader.ContentType] = "application/json";
                    var res = client.UploadString(uri, body);
                    return res;
                }
            }
            catch (Exception ex)
            {
                Log.Write.ErrorFormat(@"Web request failed for URI:{0}
Error:{1}", uri, ex);
                throw;
            }
        }
    }
}
