/*
 * Lets the user choose between SQLite and XML log storage, held as one boolean and shown through
 * two complementary properties for radio-button style binding. On Next it writes the choice to
 * Configuration.Logs and moves straight to the apply-configuration step.
 */
using NormeRex.Desktop.Dialogs;
using NormeRex.PlugIns;

using NormeRex.Security.Data.Models;

using static NormeRex.Security.Data.Models.LoggingMethod;

namespace SecuritySetup
{
    class LoggingMethodStep : ConfigurationStepViewModelBase
    {
        private bool isSqliteMethodSelected;

        public LoggingMethodStep(IDependencyContainer container) : base(container)
        {
            // Any stored method other than Xml starts with SQLite selected.
            isSqliteMethodSelected = Configuration.Logs.Method != Xml;
            IsBackButtonAvailable = true;
            IsNextButtonAvailable = true;
        }

        public bool IsSQLiteMethodSelected
        {
            get => isSqliteMethodSelected;
            set
            {
                // Assigning false changes nothing and only assigning true switches the selection.
                // Both properties are announced because they mirror the same field.
                if (value)
                {
                    isSqliteMethodSelected = true;
                }
                RaisePropertyChanged(nameof(IsSQLiteMethodSelected));
                RaisePropertyChanged(nameof(IsXmlMethodSelected));
            }
        }

        public bool IsXmlMethodSelected
        {
            get => !isSqliteMethodSelected;
            set
            {
                if (value)
                {
                    isSqliteMethodSelected = false;
                }
                RaisePropertyChanged(nameof(IsSQLiteMethodSelected));
                RaisePropertyChanged(nameof(IsXmlMethodSelected));
            }
        }

        protected override void DoMoveNext()
        {
            var loggingMethod = isSqliteMethodSelected ? LoggingMethod.SQLite : Xml;

            // Switching methods clears both custom master file names, while keeping the same
            // method leaves them as they were.
            if (loggingMethod != Configuration.Logs.Method)
            {
                Configuration.Logs.CustomLoginLogMasterFileName = null;
                Configuration.Logs.CustomAuditTrailMasterFileName = null;
            }

            Configuration.Logs.Method = loggingMethod;

            RaiseNavigatingTo(new ApplyConfigurationStepViewModel(Container));
        }
    }
}
