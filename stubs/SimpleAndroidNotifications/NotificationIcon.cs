// Stand-in for Simple Android Notifications' NotificationIcon: the small icon shown with a notification.
namespace Assets.SimpleAndroidNotifications
{
	public enum NotificationIcon
	{
		Bell
	}
}
