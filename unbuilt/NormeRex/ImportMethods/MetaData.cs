/*
 * Defines an immutable, serializable triple of long name, short name and value, whose equality
 * compares all three strings ordinally, treating two nulls as equal.
 */
using System;

namespace NormeRex.ImportMethods
{
	[Serializable]
	public class MetaData : IEquatable<MetaData>
	{
		public MetaData(string longName, string shortName, string value)
		{ 
			LongName = longName;
			ShortName = shortName;
			Value = value;
		}

		public string LongName { get; }

		public string ShortName { get; }

		public string Value { get; }

		public bool Equals(MetaData other)
		{
			if (other == null)
			{
				return false;
			}

			if (ReferenceEquals(this, other))
			{
				return true;
			}

			if (String.Equals(LongName, other.LongName))
			{
				if (String.Equals(ShortName, other.ShortName))
				{
					return String.Equals(Value, other.Value);
				}
			}
			return false;
		}

		public override int GetHashCode()
		{
			int hLongName = LongName != null ? LongName.GetHashCode() : 0;
			int hShortName = ShortName != null ? ShortName.GetHashCode() : 0;
			int hValue = Value != null ? Value.GetHashCode() : 0;

			// XOR treats the fields symmetrically, so swapping two fields keeps the hash. Equal
			// objects still hash alike because every null field contributes 0.
			return hLongName ^ hShortName ^ hValue;
		}
	}
}
