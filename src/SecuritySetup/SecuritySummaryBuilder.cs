/*
 * Turns a security configuration into readable summary lines, one string per setting.
 * GetSummaryLines stores the configuration in a field and then enumerates a lazy sequence of line
 * builders, each of which reads that field. The stored configuration must therefore be set before
 * any line is built. Which lines appear depends on whether enhanced security is on, the
 * authentication method, whether a secondary administrator is given and whether the protected
 * folder exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NormeRex;
using NormeRex.Desktop.Security;
using NormeRex.Desktop.Shared;
using NormeRex.PlugIns.IO;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;
namespace SecuritySetup
{
internal class SecuritySummaryBuilder
{
private readonly NormeRex.PlugIns.IO.IProtectedFolder protectedFolder;

/// <summary>
/// Holds the configuration of the most recent GetSummaryLines call; the line builders read only
/// this field.
/// </summary>
private NormeRex.Desktop.Security.SecurityConfiguration configuration;

public SecuritySummaryBuilder(NormeRex.PlugIns.IO.IProtectedFolder folderService)
{
if (folderService == null)
{
throw new ArgumentNullException(nameof(folderService));
}
protectedFolder = folderService;
}

private NormeRex.PlugIns.IO.IProtectedFolder ProtectedFolder
{
get
{
return protectedFolder;
}
}

private NormeRex.Desktop.Security.SecurityConfiguration Configuration
{
get
{
return configuration;
}
set
{
configuration = value;
}
}

public string[] GetSummaryLines(NormeRex.Desktop.Security.SecurityConfiguration configuration)
{
if (configuration == null)
{
throw new ArgumentNullException(nameof(configuration));
}
Configuration = configuration;
// ToArray runs the iterator at once, while Configuration still holds this call's value.
return GetLines().ToArray();
}

/// <summary>
/// With security off, the result is the on/off line plus, when the protected folder exists, the
/// keep-files line. With security on, lines for administrators, authentication, folders, import,
/// signatures and certification follow. For example, Enable false with no protected folder yields
/// only "Enhanced Security: Off".
/// </summary>
private IEnumerable<string> GetLines()
{
yield return GetEnhancedSecurityLine();
if (!Configuration.Enable)
{
if (ProtectedFolder.Exists())
{
yield return GetKeepConfigurationFilesLine();
}
}
else
{
yield return GetAdministratorLine();
if (HasSecondaryAdministrator())
{
yield return GetSecondaryAdministratorLine();
}
yield return GetAuthenticationMethodLine();
// The routine account and user group lines are written only for the MAD method.
if (Configuration.Authentication.Method == NormeRex.Desktop.Security.AuthenticationMethod.MAD)
{
yield return GetRoutineAccountLine();
}
yield return GetDataFolderLine();
yield return GetAuthenticationContextLine();
if (Configuration.Authentication.Method == NormeRex.Desktop.Security.AuthenticationMethod.MAD) {
yield return GetUserGroupLine();
}
yield return GetApprovedImportLine();
yield return GetSignaturesLine();
yield return GetDataCertificationLine();
if (ProtectedFolder.Exists())
{
yield return GetExistingDataLine();
}
}
}

private string GetExistingDataLine()
{
// IgnoreData false means existing data is kept; true means it will be deleted.
if (!Configuration.Extended.IgnoreData)
{
return "Use Existing Security Data: Yes";
}
return "Existing security data will be deleted";
}

private string GetAdministratorLine()
{
return "Administrator: " + CorrectName(Configuration.Administrators.Primary);
}

private bool HasSecondaryAdministrator()
{
// The secondary administrator line is written only when Str.E returns false for the secondary
// name.
return !Str.E(Configuration.Administrators.Secondary);
}

private string GetSecondaryAdministratorLine()
{
return "Secondary Administrator: " + CorrectName(Configuration.Administrators.Secondary);
}

private string CorrectName(string name)
{
return Identity.CorrectIdentityName(name, LastStringHolder.Value);
}

private string GetUserGroupLine()
{
return "User Group: " + Configuration.Authentication.Group;
}

private string GetDataCertificationLine()
{
return "Data Certification Method: " + EnumHelper.GetDescription(Configuration.DataCertification.Method);
}

private string GetAuthenticationContextLine()
{
return "Authentication Context: " + string.Join(", ", GetAuthenticationContexts());
}

/// <summary>
/// Both flags can be set together, giving "Local Machine, Domain: " plus the domain name. With
/// neither flag set, the joined text is empty and the context line ends after the colon.
/// </summary>
private IEnumerable<string> GetAuthenticationContexts()
{
AuthenticationContext context = Configuration.Authentication.Context;
if (context.HasFlag(AuthenticationContext.Local))
{
yield return "Local Machine";
}
if (context.HasFlag(AuthenticationContext.Domain))
{
yield return "Domain: " + Configuration.Authentication.DomainName;
}
}

private string GetRoutineAccountLine()
{
return "Windows Log In Account: " + Configuration.Authentication.RoutineAccount;
}

private string GetApprovedImportLine()
{
string impersonated = Configuration.ApprovedImport.UseImpersonation ? " (Impersonated)" : "";
// The impersonation suffix only follows a folder; when import is disabled the value is just "No".
string folder = Configuration.ApprovedImport.Enabled ? Configuration.ApprovedImport.Folder + impersonated : "No";
return "Approved Import Folder: " + folder;
}

private string GetSignaturesLine()
{
string line = "Enable Electronic Signatures: " + (Configuration.Signatures.Enabled ? "Yes" : "No");
if (!Configuration.Signatures.Enabled)
{
return line;
}
string revocation = Configuration.Signatures.SignatureRequiresSignerToRemainValid ? "If a user's account is disabled then all of the sign actions performed by that user will be revoked" : "Sign actions apply even after the signer's account is disabled";
line = line + " (" + revocation + ")";
return line;
}

private string GetKeepConfigurationFilesLine()
{
// The answer inverts DeleteExistingDataOnDisable: deleting data means the files are not kept.
return "Keep Configuration Files: " + (Configuration.DeleteExistingDataOnDisable ? "No" : "Yes");
}

private string GetEnhancedSecurityLine()
{
string state = Configuration.Enable ? "On" : "Off";
return "Enhanced Security: " + state;
}

private string GetDataFolderLine()
{
string folder = Configuration.DataFolder.IsUserDefault() ? "User's own folder (My Documents\\NormeRex)" : Configuration.DataFolder.Path;
return "Assay Data Folder: " + folder;
}

private string GetAuthenticationMethodLine()
{
// Any method other than Windows, including MAD, is shown as the NormeRex Desktop log in.
string method = Configuration.Authentication.Method == AuthenticationMethod.Windows ? "Windows Log In" : "NormeRex Desktop Log In";
return "Authentication Method: " + method;
}
}
}
