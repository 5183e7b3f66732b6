/*
 * A metadata value with a long name and a short name, compared by value.
 */
namespace NormeRex.PlugIns.ImportMethod
{
	[System.Serializable]
	public class MetaData : System.IEquatable<MetaData>
	{
		public MetaData(string longName, string shortName, string value)
		{
			this.LongName = longName;
			this.ShortName = shortName;
			this.Value = value;
		}

		public string LongName { get; }
		public string ShortName { get; }
		public string Value { get; }

		public bool Equals(MetaData other)
		{
			// Checks reference identity first, then requires all three strings to match by ordinal
			// string equality, where null equals only null.
			if (other == null)
			{
				return false;
			}
			if (this == other)
			{
				return true;
			}
			if (this.LongName == other.LongName &&
			    this.ShortName == other.ShortName &&
			    this.Value == other.Value)
			{
				return true;
			}

			return false;
		}

		public override int GetHashCode()
		{
			var hashLongName = this.LongName != null ? this.LongName.GetHashCode() : 0;
			var hashShortName = this.ShortName != null ? this.ShortName.GetHashCode() : 0;
			var hashValue = this.Value != null ? this.Value.GetHashCode() : 0;
			// XOR of the three string hashes, with null counting as zero, so objects that are
			// equal under Equals get equal hashes. Swapping values also keeps the hash: long "a"
			// with short "b" hashes the same as long "b" with short "a".
			return hashLongName ^ hashShortName ^ hashValue;
		}

		public MetaData(MetaDataName name, string value)
			: this(name.LongName, name.ShortName, value)
		{
		}
	}
}
