/*
 * Join row between an alert widget and one user in its filter, keyed on both IDs, so each user
 * appears once per widget.
 */
using FenvoRix.OnSite.Domain.Users;

namespace FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget
{
    public class AlertNotificationWidgetInfoFilterUser
    {
        public Guid WidgetID { get; set; }
        public AlertNotificationWidgetInfo AlertNotificationWidgetInfo { get; set; }
        public Guid UserID { get; set; }
        public User User { get; set; }
    }
}
