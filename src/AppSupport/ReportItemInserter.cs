using System;
using System.Collections.Generic;
using System.Linq;

using NormeRex;
using NormeRex.Common;
using NormeRex.Data.Xml;
using NormeRex.Scripting.Events.Exceptions;

namespace AppSupport
{
	/// <summary>
	/// Provides report constructing capability at runtime within scripts.
	/// </summary>
	internal class ReportItemInserter
	{
		private const string AddOperation = "add";

		private const string InsertOperation = "insert";

		/// <summary>
		/// Provides data report container.
		/// </summary>
		private Report _report;

		#region Public methods

		/// <summary>
		/// Readies report values for the current ReportItemInserter.
		/// </summary>
		/// <param name="report">Read only report to assign values from.</param>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="report"/> parameter is emtpy.</exception> 
		public void SetReport(Report report)
		{
			// Every validation reads the report's items, so this must be called before any Add or
			// Insert overload.
			_report = report ?? throw new ArgumentNullException("report");
		}

		/// <summary>
		/// Adds element at the end of report.
		/// </summary>
		/// <exception cref="ArgumentNullException">If <paramref name="item"/> param is <c>null</c>.</exception>
		public void Add(BaseReportElementWithId item)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}
			// Throws if the ID is empty or already used in the report. The existing-ID check
			// ignores case.
			ValueIsCorrect(item, AddOperation);
		}

		/// <summary>
		/// Adds element at the end of report.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="items"/> parameter is <c>null</c>.</exception>
		public void Add(IReadOnlyList<BaseReportElementWithId> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			// Duplicates inside the batch are rejected before any item is checked against the
			// report. A batch that fails this check has no item processed.
			AllItemsCorrect(items);
			// Each item is then checked one by one against the report, so a later item can still
			// throw after earlier ones have passed.
			items.ForEach(Add);
		}

		/// <summary>
		/// Adds element at the specified position.
		/// </summary>
		/// <exception cref="ArgumentNullException">If <paramref name="item"/> param is <c>null</c>.</exception>
		public void Insert(BaseReportElementWithId item, int position)
		{
			if (item == null)
			{
				throw new ArgumentNullException("item");
			}

			// The position check runs before the ID check. A bad position is reported even when
			// the ID is also invalid.
			PositionIsCorrect(position);
			ValueIsCorrect(item, InsertOperation);
		}

		/// <summary>
		/// Adds items at the specified position.
		/// </summary>
		/// <exception cref="ArgumentNullException">Thrown when <paramref name="items"/> parameter is <c>null</c>.</exception>
		/// <exception cref="InvalidReportItemSettingsException">Range specified is incorrect.</exception>
		public void Insert(IReadOnlyList<BaseReportElementWithId> items, int position)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}

			AllItemsCorrect(items);
			// Every item in the batch is checked against the same position. On an empty report no
			// position is valid, so any insert throws.
			items.ForEach(s => Insert(s, position));
		}

		#endregion

		#region Validation methods
		/// <summary>
		/// Checks if position is a valid position inside the report, otherwise throws an exception.
		/// </summary>
		/// <param name="position">Index to be checked if it is a valid index within the report.</param>
		/// <exception cref="InvalidReportItemSettingsException">If such index is not valid within current report.</exception>
		private void PositionIsCorrect(int position)
		{
			// Valid positions are 0 to Count-1. For a report with 3 items, 0, 1 and 2 pass, and 3
			// throws.
			if (position < 0 || position >= _report.Items.Count())
			{
				throw new InvalidReportItemSettingsException(
					string.Format($"Item cannot be inserted at the position {position}. ") + 
					"Position must be greater than -1 and less than report items count.");
			}
		}

		/// <summary>
		/// Makes sure element id is unique among all reports elements ids, otherwise throws an exception.
		/// </summary>
		/// <exception cref="InvalidReportItemSettingsException">If at least one Id of items is not unique.</exception>
		private void AllItemsCorrect(IReadOnlyList<BaseReportElementWithId> items)
		{
			// Distinct here compares IDs case-sensitively, unlike the report check, which ignores
			// case. "A" and "a" pass this check but are treated as the same ID once compared with
			// the report. Null IDs count as one distinct value.
			var count = items.Select(s => s.Id).Distinct().Count();
			if (items.Count == count)
			{
				return;
			}

			throw new InvalidReportItemSettingsException("All items id's must be unique.");
		}

		/// <summary>
		/// Checks if <paramref name="item"/> id is valid in the current report, otherwise throws an exception.
		/// </summary>
		/// <param name="item">Item to be checked if it is valid within current report.</param>
		/// <param name="operation">Operation type to be included in exception message if it occurs.</param>
		/// <exception cref="InvalidReportItemSettingsException">If such operation cannot be done with the provided element.</exception>
		private void ValueIsCorrect(BaseReportElementWithId item, string operation)
		{
			// The {0} slot carries its own spaces, so the message reads either "the element
			// because" or "the element with ID x because".
			string stringFormat = "Could not " + operation + " the element{0}because {1}";
			if (string.IsNullOrEmpty(item.Id))
			{
				ThrowException(string.Format(stringFormat, " ", "the item ID is not specified."));
			}

			if (!IdIsUnique(item))
			{
				ThrowException(string.Format(stringFormat, " with ID " + item.Id + " ",
					 "an item with the same ID already exists."));
			}
		}

		/// <summary>
		/// Throws an exception with the provided message.
		/// </summary>
		/// <param name="message">Message to be used in exception.</param>
		/// <exception cref="InvalidReportItemSettingsException">In all cases.</exception>
		private void ThrowException(string message)
		{
			throw new InvalidReportItemSettingsException(message);
		}

		/// <summary>
		/// Chacks if <paramref name="item"/> id is unique in the current report.
		/// </summary>
		/// <param name="item">Item id to check for in the current report.</param> 
		private bool IdIsUnique(BaseReportElementWithId item)
		{
			// Only items that carry an ID take part. Other report elements can never clash.
			var ids = _report.Items.OfType<BaseReportElementWithId>().
				Select(s => s.Id).ToArray();

			// Comparison ignores case, so "Item1" clashes with "ITEM1". On an empty report this is
			// always true.
			return ids.All(s =>
				!string.Equals(s, item.Id, StringComparison.OrdinalIgnoreCase));
		}
		#endregion
	}
}
