/*
 * Two view models each wrap one log data-model record and hand it to the shared base class. They
 * copy the record's values into read-only fields and build a Content line of the form "Type
 * value". GetDetails converts each view model into a record, taking the timestamp and user name
 * from the base class.
 */
using NormeRex.Security.Data.Models;

namespace Reporting
{
    internal class AuditTrailViewModel : NormeRex.Security.Logs.UI.ViewModels.OperationViewModelBase
    {
        private readonly NormeRex.Security.Data.Models.AuditTrailEntry dataModel;
        private readonly string data;

        public AuditTrailViewModel(NormeRex.Security.Data.Models.AuditTrailEntry entry) : base(entry)
        {
            dataModel = entry;
            Type = entry.Type;
            data = entry.Value;
            // Data must already be set on the line above, since Content reads it here; a Type of
            // "Update" with Value "x" gives "Update x".
            Content = StringConcatenator3.Concat(Type, " ", Data);
        }


        public NormeRex.Security.Data.Models.AuditTrailEntry DataModel {
            get {
                return dataModel;
            }
        }


        public string Data {
            get {
                return data;
            }
        }

        internal override AuditRecordBase GetDetails()
        {
            // Carries the raw entry text, unlike the login record, which has no success flag.
            return new PlainDataRecord()
            {
                Data = Data,
                TimeStamp = FormattedTimeStamp,
                UserName = UserName,
                Type = Type
            };
        }
    }

    internal class LoginLogViewModel : NormeRex.Security.Logs.UI.ViewModels.OperationViewModelBase
    {
        private readonly bool success;
        private readonly string description;
        private readonly NormeRex.Security.Data.Models.LoginLogOperation dataModel;

        public LoginLogViewModel(NormeRex.Security.Data.Models.LoginLogOperation operation) : base(operation)
        {
            dataModel = operation;
            // Reads through the DataModel property, which works only because the backing field was
            // assigned on the line before.
            Type = DataModel.Type.ToString();
            description = DataModel.Description;
            success = DataModel.Success;
            // Uses the Description property, so the description field must already be filled
            // before this line runs.
            Content = StringConcatenator3.Concat(Type, " ", Description);
        }


        public bool Success {
            get {
                return success;
            }
        }


        public string Description {
            get {
                return description;
            }
        }


        public NormeRex.Security.Data.Models.LoginLogOperation DataModel {
            get {
                return dataModel;
            }
        }

        internal override AuditRecordBase GetDetails()
        {
            return new ResultRecord()
            {
                TimeStamp = FormattedTimeStamp,
                Type = Type,
                UserName = UserName,
                Success = Success.ToString(),
                Description = Description
            };
        }
    }
}
