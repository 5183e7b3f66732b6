/*
 * Static options field, null until assigned, passed as overrideOptions on every notification in
 * PackageEditors.
 */
namespace Shared
{
	sealed class NotificationOptionsHolder
	{
		internal static NormeRex.PlugIns.Notifications.NotificationOptions DefaultOptions;
	}
}
