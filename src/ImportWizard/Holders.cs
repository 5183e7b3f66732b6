namespace ImportWizard
{
	/// <summary>
	/// Holder of the exception the import service's debug logs carry; never assigned, so it stays
	/// null.
	/// </summary>
	internal sealed class ExceptionHolder
	{
		internal static System.Exception Exception;
	}

	/// <summary>
	/// Holder of the owner the rack step's help topic is shown for; never assigned, so the topic
	/// opens without an owner.
	/// </summary>
	internal sealed class OwnerWindowHolder
	{
		internal static System.Windows.Window OwnerWindow;
	}

	/// <summary>
	/// Holder of the base metadata the rack step restores when stepping back; never assigned, so
	/// the context's metadata is cleared, as the layout step does.
	/// </summary>
	internal sealed partial class MetaDataArrayHolder
	{
		internal static NormeRex.PlugIns.ImportMethod.MetaData[] MetaDataArray;
	}
}
