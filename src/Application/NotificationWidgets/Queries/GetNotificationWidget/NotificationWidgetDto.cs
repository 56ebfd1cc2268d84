/*
 * Base shape for widget query results, holding owner, widget ID, type and grid position; the alert
 * and my-alerts DTOs extend it with their own lists.
 */
using FenvoRix.OnSite.Domain.CentralisedNotification;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget
{
    public class NotificationWidgetDto
    {
        public System.Guid UserID { get; set; }
        public System.Guid WidgetID { get; set; }

        public NotificationWidgetType WidgetType { get; set; }

        public ColumnIndex Column{ get; set; }
        public int Row { get; set; }
        public string Title { get; set; }
    }
}
