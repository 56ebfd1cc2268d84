/*
 * One column of a My Alerts widget, keyed on widget ID plus property, so no property repeats.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget
{
    public class MyAlertsNotificationWidgetColumn
    {
        public Guid WidgetID { get; set; }
        public MyAlertsNotificationWidgetInfo Widget { get; set; }
        public MyAlertNotificationProperty Column { get; set; }
    }
}
