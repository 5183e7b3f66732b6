using System;
using System.Collections.Generic;

using NormeRex.Security.Common.Filtering;
using NormeRex.Security.Data;
using NormeRex.Security.Data.Interfaces;
using NormeRex.Types;

using Reporting;

namespace NormeRex.Security.Logs.UI.ViewModels
{
	/// <summary>
	/// An abstract base class for the UI log operation view models
	/// </summary>
	public abstract class OperationViewModelBase : GalaSoft.MvvmLight.ViewModelBase, IFilterableItem
	{
		private readonly string _formattedTimeStamp;
		private string _type;
		private readonly DateTime _timeStamp;
		private readonly string _userId;
		private readonly string _userName;
		private string _content;

		#region Construction and Destruction

		/// <summary>
		/// Preparing an operation view model
		/// </summary>
		/// <param name="logRecord">the log record instance the view model will represent</param>
		protected OperationViewModelBase (ILogRecord logRecord)
			{
			// The record stores date and time separately; only the time-of-day of Time is added to
			// Date, so any date part of Time is ignored.
			_timeStamp = DateTimeHelper.AddTimeSpan (logRecord.Date, logRecord.Time.TimeOfDay);
			// Formatted once here because the time stamp is read-only; 24-hour clock, e.g. "March
			// 05, 2024 14:07:09" under an English culture, with the month name following the
			// current culture.
			_formattedTimeStamp = _timeStamp.ToString ("MMMM dd, yyyy HH:mm:ss");
			_userName = logRecord.UserName;
			_userId = logRecord.UserId;
			}

		/// <summary>
		/// Creating and returning an instance of a comparer used to compare operation records
		/// by their time stamps
		/// </summary>
		public static IComparer<object> GetTimeStampComparer ()
			{
			return new TimeStampComparer ();
			}

		#endregion
		#region Properties, Indexers

		/// <summary>
		/// Getting the formatted time stamp string
		/// </summary>
		public string FormattedTimeStamp => _formattedTimeStamp;
		/// <summary>
		/// Getting or setting the public record type, which is most commonly
		/// derived from the associated data model's type
		/// </summary>
		public string Type
			{
			get => _type;
			protected set => _type = value;
			}
		/// <summary>
		/// Getting the time stamp of the log record as a simple DateTime instance
		/// </summary>
		public DateTime TimeStamp => _timeStamp;
		/// <summary>
		/// Getting public string User ID of this log operation
		/// </summary>
		public string UserId => _userId;
		/// <summary>
		/// Getting the associated user name of this log operation
		/// </summary>
		public string UserName => _userName;
		/// <summary>
		/// Getting or setting the operation content of this log operation
		/// Most commonly this is the text that was inserted into a document, etc.
		/// </summary>
		public string Content
			{
			// Content and Type are left null by this base constructor until a derived class sets
			// them.
			get => _content;
			protected set => _content = value;
			}

		#endregion

		//  functional
		internal abstract AuditRecordBase GetDetails ();
	}
}
