/*
 * A My Alerts widget has a refresh interval and the columns it shows; the column list starts
 * empty.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget
{
    public class MyAlertsNotificationWidgetInfo : NotificationWidgetInfo
    {
        public int RefreshInterval { get; set; }
        public ICollection<MyAlertsNotificationWidgetColumn> Columns { get; set; } = new List<MyAlertsNotificationWidgetColumn>();
    }
}
