namespace NormeRex.Common.Desktop
{
	using System;
	using SpreadsheetGear;
	using SpreadsheetGear.Windows.Controls;

	/// <summary>
	/// Holds the lock of a workbook view (or of a workbook set) until it is disposed, so the
	/// workbook is read and changed only under its lock: <c>using (WorkbookLocker.Lock(view)) { ... }</c>.
	/// </summary>
	public sealed class WorkbookLocker : IDisposable
	{
		private Action release;

		private WorkbookLocker(Action release)
		{
			this.release = release;
		}

		public static WorkbookLocker Lock(WorkbookView workbookView)
		{
			if (workbookView == null)
			{
				throw new ArgumentNullException(nameof(workbookView));
			}

			workbookView.GetLock();
			return new WorkbookLocker(workbookView.ReleaseLock);
		}

		public static WorkbookLocker Lock(IWorkbookSet workbookSet)
		{
			if (workbookSet == null)
			{
				throw new ArgumentNullException(nameof(workbookSet));
			}

			workbookSet.GetLock();
			return new WorkbookLocker(workbookSet.ReleaseLock);
		}

		/// <summary>
		/// Releases the lock once; a second call does nothing.
		/// </summary>
		public void Dispose()
		{
			var action = release;
			release = null;
			action?.Invoke();
		}
	}
}
