/*
 * Supports editing several selected items at once, limited to the properties the bindings document
 * lists for matrix settings or for reports. CopyItemContent takes the edit made to the last
 * selected item and spreads it to the other selected items. GetItemCommonProperties finds which of
 * those properties hold the same value on every selected item. It flattens each item into leaf
 * name/value pairs, folds them pairwise by position, then drops properties whose "Specified"
 * companion is bound but not shared.
 */
using NormeRex.Data.Xml;
using static NormeRex.Data.Xml.ModelExtensions;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace NormeRex.Data.Helpers
{
	public static class MultipleSelectionMatrixHelper
	{
		#region Methods

		public static bool CopyItemContent<T>(T[] oldModelItems, T[] newModelItems, int lastSelectedItemIndex, int[] selectedItemIndexes, XDocument bindingsDocument) where T : class, new()
		{
			var oldItem = oldModelItems[lastSelectedItemIndex];
			var newItem = newModelItems[lastSelectedItemIndex];

			var changedItem = oldItem.GetChangedPropertyNode(newItem, BuildCommonProperties<T>(bindingsDocument));

			// Returns false and copies nothing when the old and new versions of the last selected
			// item show no changed property within the common set.
			if (!changedItem.Children.Any()) return false;

			foreach (var selectedItemIndex in selectedItemIndexes)
			{
				// The last selected item is the source of the change, so it is skipped.
				if (selectedItemIndex == lastSelectedItemIndex)
					continue;

				newItem.CopyPropertiesByNames(newModelItems[selectedItemIndex], changedItem);
			}

			return true;
		}

		public static string[] GetItemCommonProperties<T>(T[] items, XDocument bindingsDocument, int[] selectedItemIndexes) where T : class, new()
		{
			var commonProperties = BuildCommonProperties<T>(bindingsDocument);

			// Aggregate without a seed throws when selectedItemIndexes is empty. With a single
			// index it never calls the combiner, so every IsEqual stays null and no property is
			// returned.
			var allComparedItems = selectedItemIndexes
				.Select(_itemIndex => ComputeComparedPropertiesForItem(items, _itemIndex, commonProperties))
				.Aggregate(ComputeCommonPropertiesOnList);

			return allComparedItems.Where(_item => _item.IsEqual == true).Select(_item => _item.PropertyName)
				.ToList()
				.CheckSpecifiedListBindings(commonProperties)
				.ToArray();
		}

		private static List<string> BuildCommonProperties<T>(XDocument bindingsDocument) where T : class, new()
		{
			if (bindingsDocument == null)
				return new List<string>();

			if (typeof(T) == typeof(MatrixSettings))
				return BindingsDocumentHelper.GetMatrixCommonProperties(bindingsDocument);

			return BindingsDocumentHelper.GetReportCommonProperties(bindingsDocument);
		}

		private static List<ComparisonItem> ComputeComparedPropertiesForItem<T>(T[] items, int itemIndex, List<string> commonProperties) where T : class, new()
		{
			if (itemIndex >= items.Length || itemIndex < 0)
				return new List<ComparisonItem>();

			var item = items[itemIndex];
			var itemDifference = item.GetEqualPropertyNodeForItems(item, commonProperties);

			if (itemDifference == null)
				return new List<ComparisonItem>();

			return itemDifference.Children.GetComparedProperties().ToList();
		}

		/// <summary>
		/// Keeps a property unless its "Specified" companion is bound but not itself common. For
		/// example, Color is dropped when ColorSpecified is bound but differs, and Color is kept
		/// when no ColorSpecified is bound.
		/// </summary>
		private static List<string> CheckSpecifiedListBindings(this ICollection<string> commonProperties, ICollection<string> itemProperties)
		{
			var result = new List<string>();

			foreach (var commonProperty in commonProperties)
			{
				var specifiedProperty = commonProperty + "Specified";
				if (itemProperties.Contains(specifiedProperty))
				{
					if (commonProperties.Contains(specifiedProperty))
						result.Add(commonProperty);
				}
				else
				{
					result.Add(commonProperty);
				}
			}

			return result;
		}

		/// <summary>
		/// Mutates and returns firstList, relying on both lists holding the same properties in the
		/// same order. IsEqual goes from null to true on a match, and once false it stays false
		/// through later folds.
		/// </summary>
		private static List<ComparisonItem> ComputeCommonPropertiesOnList(List<ComparisonItem> firstList, List<ComparisonItem> secondList)
		{
			var result = firstList;

			for (var index = 0; index < firstList.Count; index++)
			{
				if (firstList[index].Equals(secondList[index]))
				{
					if (result[index].IsEqual != false)
						result[index].IsEqual = true;
				}
				else
				{
					result[index].IsEqual = false;
				}
			}

			return result;
		}

		/// <summary>
		/// Flattens nested nodes depth-first and keeps only the leaves as name/value pairs.
		/// </summary>
		private static List<ComparisonItem> GetComparedProperties(this List<ChangedPropertyNode> changedPropertyNodes)
		{
			var result = new List<ComparisonItem>();

			foreach (var node in changedPropertyNodes)
			{
				if (node.Children?.Any() == true)
					result.AddRange(node.Children.GetComparedProperties());
				else
					result.Add(new ComparisonItem { PropertyName = node.PropertyName, PropertyValue = node.Value });
			}

			return result;
		}

		#endregion

		#region ComparisonItem

		private class ComparisonItem : System.IEquatable<ComparisonItem>
		{
			#region Properties

			public string PropertyName { get; set; }
			public string PropertyValue { get; set; }
			public bool? IsEqual { get; set; }

			#endregion

			#region Methods

			public bool Equals(ComparisonItem other)
			{
				// Compares values only, case-insensitively in the invariant culture. Two null
				// values count as equal; a null and a non-null value do not.
				return this.PropertyValue?.Equals(other?.PropertyValue, System.StringComparison.InvariantCultureIgnoreCase) ?? other?.PropertyValue == null;
			}

			#endregion
		}

		#endregion
	}
}
