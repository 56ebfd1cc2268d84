/*
 * An alert widget has a refresh interval, the users in its filter and the columns it shows. Both
 * collections start empty, so items can be added without a null check.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget
{
    public class AlertNotificationWidgetInfo : NotificationWidgetInfo
    {
        public int RefreshInterval { get; set; }
        public ICollection<AlertNotificationWidgetInfoFilterUser> FilterUsers { get; set; } = new List<AlertNotificationWidgetInfoFilterUser>();
        public ICollection<AlertNotificationColumn> AlertNotificationColumns { get; set; } = new List<AlertNotificationColumn>();
    }
}
