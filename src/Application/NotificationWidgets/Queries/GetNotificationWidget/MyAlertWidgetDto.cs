/*
 * Carries a my-alerts widget to callers: the base widget fields, a refresh interval and the
 * columns it displays, copied from the constructor argument into a get-only list.
 */
using System.Collections.Generic;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget
{
public class MyAlertWidgetDto : NotificationWidgetDto
    {
        public List<MyAlertNotificationProperty> DisplayedColumns { get; } =
            new List<MyAlertNotificationProperty>();

        public MyAlertWidgetDto(IEnumerable<MyAlertNotificationProperty> columns)
        {
            DisplayedColumns.AddRange(columns);
        }

        public int RefreshInterval { get; set; }
    }
}
