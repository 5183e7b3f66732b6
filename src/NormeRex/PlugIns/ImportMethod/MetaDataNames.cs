namespace NormeRex.PlugIns.ImportMethod
{
	/// <summary>
	/// The names of the metadata an analysis run gives the import methods (its containers, the run's assay and batch
	/// fields, the protocol).
	/// </summary>
	public static class MetaDataNames
	{
		public static readonly MetaDataName NumberOfContainers = new MetaDataName("Number of Containers", "NumberOfContainers");
		public static readonly MetaDataName FirstContainerID = new MetaDataName("First Container ID", "FirstContainerID");
		public static readonly MetaDataName AssayX = new MetaDataName("Assay X", "AssayX");
		public static readonly MetaDataName AssayY = new MetaDataName("Assay Y", "AssayY");
		public static readonly MetaDataName AssayZ = new MetaDataName("Assay Z", "AssayZ");
		public static readonly MetaDataName BatchCode = new MetaDataName("Batch Code", "BatchCode");
		public static readonly MetaDataName BatchExpirationDate = new MetaDataName("Batch Expiration Date", "BatchExpirationDate");
		public static readonly MetaDataName BatchLotNumber = new MetaDataName("Batch Lot Number", "BatchLotNumber");
		public static readonly MetaDataName BatchGroup = new MetaDataName("Batch Group", "BatchGroup");
		public static readonly MetaDataName BatchName = new MetaDataName("Batch Name", "BatchName");
		public static readonly MetaDataName BatchSource = new MetaDataName("Batch Source", "BatchSource");
		public static readonly MetaDataName StudyCode = new MetaDataName("Study Code", "StudyCode");
		public static readonly MetaDataName ProtocolName = new MetaDataName("Protocol Name", "ProtocolName");
	}
}
