namespace NormeRex.PlugIns.ImportMethod
{
	/// <summary>
	/// The two names of a metadata entry: the long one shown to the user and the short one its macro is keyed by.
	/// </summary>
	public sealed class MetaDataName
	{
		public MetaDataName(string longName, string shortName)
		{
			this.LongName = longName;
			this.ShortName = shortName;
		}

		public string LongName { get; }
		public string ShortName { get; }
	}
}
