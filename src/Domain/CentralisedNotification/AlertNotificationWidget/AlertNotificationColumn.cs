/*
 * Ties an alert widget to one property it shows as a column. The context keys it on widget ID plus
 * property, so each property appears at most once per widget.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget
{
    public class AlertNotificationColumn
    {
        private AlertNotificationColumn()
        {
        }

        public AlertNotificationColumn(AlertNotificationWidgetInfo widget, AlertNotificationProperty column)
        {
            Widget = widget;
            Column = column;
        }

        public Guid WidgetID { get; set; }
        public AlertNotificationWidgetInfo Widget { get; set; }
        public AlertNotificationProperty Column { get; set; }
    }
}
