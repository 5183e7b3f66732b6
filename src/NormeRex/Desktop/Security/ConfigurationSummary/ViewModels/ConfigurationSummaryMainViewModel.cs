/*
 * Builds a fixed, ordered list of display lines that summarise a security configuration, each
 * section coming from its own iterator method that reads the configuration directly. The
 * constructor builds the whole list once and caches it, so ConfigurationSummary shows the
 * configuration as it was at construction. When security is disabled, only the activation section
 * is produced. Otherwise the sections follow in a fixed order: administrators, authentication,
 * data folder, autologin, approved import, data certification, report protection and signatures.
 * Several sections skip themselves or drop lines depending on the authentication method or their
 * own Enabled flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using NormeRex.PlugIns.Interfaces;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Helpers;
using NormeRex.Security.Data.Models;


namespace NormeRex.Desktop.Security.ConfigurationSummary.ViewModels
{
    public class ConfigurationSummaryMainViewModel : ViewModelBase
    {
        /// <summary>
        /// Filled once by the constructor and handed out unchanged by ConfigurationSummary.
        /// </summary>
        private readonly IReadOnlyList<SummaryLine> configurationSummaryIV;
        private readonly SecurityConfiguration configurationIV;

        public ConfigurationSummaryMainViewModel(SecurityConfiguration configuration)
        {
            // The null check and assignment must come before the summary is built, because every
            // section method reads Configuration.
            configurationIV = configuration ?? throw new ArgumentNullException(nameof(configuration));
            configurationSummaryIV = GetConfigurationSummary();
        }

        public IReadOnlyList<SummaryLine> ConfigurationSummary => configurationSummaryIV;

        private SecurityConfiguration Configuration => configurationIV;

        /// <summary>
        /// Each AddRange runs its iterator to completion here, so the lines are all fixed at this
        /// point. For example, with Enable false the result is just two lines: "Enhanced Security"
        /// and "Enabled: No".
        /// </summary>
        private IReadOnlyList<SummaryLine> GetConfigurationSummary()
        {
            var lines = new List<SummaryLine>();
            lines.AddRange(SecurityActivationLines());

            if (!Configuration.Enable)
            {
                return lines;
            }
            lines.AddRange(AdministratorLines());
            lines.AddRange(AuthenticationLines());
            lines.AddRange(DataFolderLines());
            lines.AddRange(AutoLoginLines());
            lines.AddRange(ApprovedImportLines());
            lines.AddRange(DataCertificationLines());
            lines.AddRange(ReportPortectionLines());
            lines.AddRange(SignatureLines());

            return lines;
        }

        private IEnumerable<SummaryLine> SecurityActivationLines()
        {
            yield return new SummaryLine("Enhanced Security");
            yield return new SummaryLine("Enabled:", YesOrNo(Configuration.Enable), 1);
        }

        private IEnumerable<SummaryLine> AdministratorLines()
        {
            // The primary line always comes before the secondary one, and each call yields zero or
            // one line, so this section has at most two lines.
            return AdministratorLines("Administrator:", Configuration.Administrators.Primary)
                .Concat(AdministratorLines("Secondary Administrator:", Configuration.Administrators.Secondary));
        }

        private IEnumerable<SummaryLine> AdministratorLines(string desc, string name)
        {
            // When Str.E reports true for the name, that administrator gets no line at all rather
            // than a line with an empty value.
            if (Str.E(name))
            {
                yield break;
            }

            yield return new SummaryLine(desc, Identity.CorrectIdentityName(name));
        }

        /// <summary>
        /// Trace for Windows log in with only the Domain context set: "Method: Windows Log In",
        /// "Context:", "Local Machine Users: No", then "Domain Users:" followed by the domain name.
        /// Under MAD with only Local set, the lines are "Local Machine: Yes", the log in account
        /// and the user group.
        /// </summary>
        private IEnumerable<SummaryLine> AuthenticationLines()
        {
            yield return new SummaryLine("Authentication");
            yield return new SummaryLine("Method: ", LogInString(), 1);
            yield return new SummaryLine("Context:", 1);
            var loclUsers = Configuration.Authentication.Context.HasFlag(
                                AuthenticationContext.Local);
            var isRoutine = Configuration.Authentication.Method == AuthenticationMethod.MAD;

            // Under NormeRex log in the local-machine line appears only when that context is set;
            // under other methods it always appears, with Yes or No.
            if (loclUsers || !isRoutine)
            {
                // Labels gain " Users" outside NormeRex log in, e.g. "Local Machine Users:" versus
                // "Local Machine:".
                var local = $@"Local Machine{(isRoutine ? "" : @" Users")}:";
                yield return new SummaryLine(local, YesOrNo(loclUsers), 2);
            }

            // The domain line appears only when the Domain flag is set; unlike the local line, it
            // has no "No" form.
            if (Configuration.Authentication.Context.HasFlag(AuthenticationContext.Domain))
            {
                var dom = $@"Domain{(isRoutine ? "" : @" Users")}:";
                yield return new SummaryLine(dom, Configuration.Authentication.DomainName, 2);
            }

            // The shared Windows account and user group apply only to NormeRex log in.
            if (isRoutine)
            {
                yield return new SummaryLine("Windows Log In Account:", Configuration.Authentication.RoutineAccount, 1);
                yield return new SummaryLine("User Group:", Configuration.Authentication.Group, 1);
            }
        }

        private string LogInString()
        {
            // Every method other than Windows is labelled as NormeRex Desktop log in.
            return Configuration.Authentication.Method != AuthenticationMethod.Windows ? 
                "NormeRex Desktop Log In" : 
                "Windows Log In";
        }

        /// <summary>
        /// Windows log in has no autologin section. Under any other method, a null Enabled is shown
        /// as "No", and the group line follows only when autologin is enabled.
        /// </summary>
        private IEnumerable<SummaryLine> AutoLoginLines()
        {
            if (Configuration.Authentication.Method == AuthenticationMethod.Windows)
            {
                yield break;
            }

            yield return new SummaryLine("Autologin Account");
            var enabled = Configuration.Autologin.Enabled ?? false;
            yield return new SummaryLine("Enabled:", YesOrNo(enabled), 1);

            if(!enabled)
            {
                yield break;
            }
            yield return new SummaryLine("Group:", Configuration.Autologin.AuthorizationGroup, 1);
        }

        private IEnumerable<SummaryLine> SignatureLines()
        {
            yield return new SummaryLine("Electronic Signatures");
            yield return new SummaryLine("Enabled:", YesOrNo(Configuration.Signatures.Enabled), 1);

            // A disabled signature setting stops after its "Enabled: No" line, so the revoke
            // setting is shown only when signatures are on.
            if (!Configuration.Signatures.Enabled)
            {
                yield break;
            }
            var revoke = Configuration.Signatures.SignatureRequiresSignerToRemainValid;
            yield return new SummaryLine("Revoke sign actions for disabled accounts:", YesOrNo(revoke), 1);
        }

        private IEnumerable<SummaryLine> DataCertificationLines()
        {
            yield return new SummaryLine("Data Certification");
            yield return new SummaryLine("Method:", Configuration.DataCertification.Method.GetDescription(), 1);
        }

        private IEnumerable<SummaryLine> ReportPortectionLines()
        {
            yield return new SummaryLine("Word/Excel Report Protection");
            yield return  new SummaryLine("Enabled:", YesOrNo(Configuration.ReportProtection.Enabled), 1);

            // The Word protection line is added only when protection is enabled. A true
            // WordProtectReportElementsOnly shows "Only Results"; false shows "Whole Document".
            if (!Configuration.ReportProtection.Enabled)
            {
                yield break;
            }

            var prot = Configuration.ReportProtection.WordProtectReportElementsOnly ? "Only Results" : "Whole Document";
            yield return new SummaryLine("Word Protection:", prot, 1);
        }

        private IEnumerable<SummaryLine> ApprovedImportLines()
        {
            yield return new SummaryLine("Approved Import Folder");
            yield return new SummaryLine("Enabled:", YesOrNo(Configuration.ApprovedImport.Enabled), 1);
            
            // The path and impersonation lines appear only when the folder is enabled; otherwise
            // the section ends with "Enabled: No".
            if (Configuration.ApprovedImport.Enabled)
            {
                yield return new SummaryLine("Path:", Configuration.ApprovedImport.Folder, 1);
                yield return new SummaryLine("Import impersonation:",
                    YesOrNo(Configuration.ApprovedImport.UseImpersonation), 1);
            }
        }

        private IEnumerable<SummaryLine> DataFolderLines()
        {
            // No data folder section under NormeRex log in.
            if (Configuration.Authentication.Method == AuthenticationMethod.MAD)
            {
                yield break;
            }

            yield return new SummaryLine("Assay Data Folder");
            // The user-default case shows a fixed description instead of a path. A null custom
            // path is shown as an empty string, so the line is still emitted.
            string path = (Configuration.DataFolder.IsUserDefault() ? 
                "User's own folder (My Documents\\NormeRex)" : 
                Configuration.DataFolder.Path ?? "");
            yield return new SummaryLine("Path:", path, 1);
            
            // The protection line appears only for a custom folder, so the user-default case
            // yields exactly two lines.
            if (!Configuration.DataFolder.IsUserDefault())
            {
                yield return new SummaryLine("Secure File Protection:", YesOrNo(Configuration.DataFolder.IsProtected), 1);
            }
        }

        /// <summary>
        /// Every boolean setting in the summary is rendered through this helper, so all of them
        /// read as "Yes" or "No".
        /// </summary>
        private string YesOrNo(bool ok) => ok ? "Yes" : "No";
        
    }
}
