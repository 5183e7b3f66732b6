/*
 * Flagging that refuses everything: no flaggable can be flagged or highlighted, whatever is
 * passed.
 */
using NormeRex.PlugIns.AnalysisControl;

namespace NormeRex.Desktop.Shared
{
	public class PreviewSeriesFlagging : ISeriesFlagging
	{
		public bool CanFlag( IFlaggable flaggable, bool isNotificationsSuppressed = false )
		{
			return false;
		}

		public bool CanHighlight( IFlaggable flaggable )
		{
			return false;
		}
	}
}
