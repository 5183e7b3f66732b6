/*
 * Immutable view model that pairs a licensing feature with its display name, enabled state and
 * restriction flag, and decides whether an upgrade could unlock it.
 */
using NormeRex.PlugIns.Licensing;

namespace NormeRex.Desktop.Controls
{
	public class FeatureViewModel
	{
		public FeatureViewModel(string name, bool isEnabled, Features feature, bool isRestriction)
		{
			Name = name;
			IsEnabled = isEnabled;
			Feature = feature;
			IsRestriction = isRestriction;
		}

		public string Name { get; }

		public bool IsEnabled { get; }

		public Features Feature { get; }

		public int FeatureIndex => (int)Feature;

		public bool IsRestriction { get; }

		public bool CanUpgrade()
		{
			// True only when the feature is disabled and not a restriction.
			return !IsEnabled && !IsRestriction;
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
