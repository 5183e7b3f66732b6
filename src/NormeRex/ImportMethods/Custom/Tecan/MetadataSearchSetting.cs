/*
 * Describes one metadata lookup: the key text, the column it relates to, how the cell is matched
 * and which matches are kept. Value equality over all four properties, with a matching hash, lets
 * settings key a dictionary.
 */
using System;

namespace NormeRex.ImportMethods.Custom.Tecan
{
    internal class MetadataSearchSetting : IEquatable<MetadataSearchSetting>
    {
        public MetadataSearchType SearchType { get; }

        public MetadataSearchYieldType SearchYieldType { get; }

        public string Key { get; }

        public int Offset { get; }

        /// <summary>
        /// The defaults give an exact column-0 match that keeps the first row from the top.
        /// </summary>
        public MetadataSearchSetting(string key, int offset, MetadataSearchType searchType = MetadataSearchType.Separated, MetadataSearchYieldType searchYieldType = MetadataSearchYieldType.First)
        {
            SearchType = searchType;
            SearchYieldType = searchYieldType;
            Key = key;
            Offset = offset;
        }

		public bool Equals(MetadataSearchSetting other)
		{
			if (other == null)
				return false;

			if (ReferenceEquals(this, other))
				return true;

			return SearchType == other.SearchType && SearchYieldType == other.SearchYieldType && Key == other.Key && Offset == other.Offset;
		}

        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            if (ReferenceEquals(this, obj))
                return true;

            if (obj.GetType() != GetType())
                return false;

            return Equals((MetadataSearchSetting)obj);
        }

        public override int GetHashCode()
        {
            // Combines the four properties with the multiply-by-397 and XOR pattern. A null key
            // contributes 0, consistent with Equals treating two null keys as equal.
            return ((((int)SearchType * 397) ^ (int)SearchYieldType) * 397 ^ (Key != null ? Key.GetHashCode() : 0)) * 397 ^ Offset;
        }
    }
}
