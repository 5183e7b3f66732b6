/*
 * Publishes a fixed set of desktop macros under the application context: short and long current
 * date, current time, machine name and application version. The constructor fills the application
 * entry of the inherited types map by passing the lazily built macro sequence to GetFixed. Each
 * macro is a FixedMacro whose text is computed once, when its factory method runs, so date and
 * time values reflect that moment rather than the moment the macro is later expanded.
 */
using System;
using System.Collections.Generic;
using NormeRex.PlugIns.Logging;

namespace NormeRex.Macro.Desktop
{
    /// <summary>
    /// A macro source providing macros for application context.
    /// </summary>
    /// <remarks>
    /// The initial purpose of this source is providing macros that exist only on desktop applications (not running on server).
    /// </remarks>
    public class ApplicationMacroSource : TypedMacroSourceBase
    {
        #region Constants

        // Name
        private const string NameCurrentDateShort = "CurrentDateShort";
        private const string NameCurrentDateLong = "CurrentDateLong";
        private const string NameCurrentTime = "CurrentTime";
        private const string NamePCName = "PCName";
        private const string NameVersion = "NormeRexDesktopVersion";

        // Description
        private const string DescriptionCurrentDateShort = "Current date short string formatted as specified in Windows Regional Settings.";
        private const string DescriptionCurrentDateLong = "Current date long string formatted as specified in Windows Regional Settings.";
        private const string DescriptionCurrentTime = "Current time string formatted as specified in Windows Regional Settings.";
        private const string DescriptionPCName = "The name of this local computer.";
        private const string DescriptionVersion = "The version number of MAD";

        #endregion Constants

        public ApplicationMacroSource(
            ILog log)
            : base(log)
        {
            // The yield order of CreateChildren decides the order in which the macros reach
            // GetFixed; assigning by key replaces any earlier application entry in this instance's
            // map.
            TypesMap[MacroContextTypes.Application] = GetFixed(CreateChildren());
        }

        /// <summary>
        /// An iterator: none of the Create methods runs until the sequence is enumerated, so the
        /// clock and machine name are read at enumeration time.
        /// </summary>
        private IEnumerable<IMacro> CreateChildren()
        {
            // Date and time
            yield return CreateCurrentDateShort();
            yield return CreateCurrentDateLong();
            yield return CreateCurrentTime();

            // PC name (this cannot be hardcoded for server reporting)
            yield return CreatePCName();

            // Version
            yield return CreateVersion();
        }

        private IMacro CreateCurrentDateShort()
        {
            // The text follows the current thread culture, as do the long date and the time below.
            return new FixedMacro(
                NameCurrentDateShort,
                DescriptionCurrentDateShort,
                DateTime.Now.ToShortDateString());
        }

        private IMacro CreateCurrentDateLong()
        {
            return new FixedMacro(
                NameCurrentDateLong,
                DescriptionCurrentDateLong,
                DateTime.Now.ToLongDateString());
        }

        private IMacro CreateCurrentTime()
        {
            return new FixedMacro(
                NameCurrentTime,
                DescriptionCurrentTime,
                DateTime.Now.ToLongTimeString());
        }

        private IMacro CreatePCName()
        {
            return new FixedMacro(
                NamePCName,
                DescriptionPCName,
                Environment.MachineName);
        }

        private IMacro CreateVersion()
        {
            return new FixedMacro(
                    NameVersion,
                    DescriptionVersion,
                    ApplicationInformation.Version.ToString());
        }
    }
}
