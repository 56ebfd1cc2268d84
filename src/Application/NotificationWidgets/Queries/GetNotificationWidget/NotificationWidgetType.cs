/*
 * Numbers the notification widget kinds, with explicit values starting at -1.
 */
using System;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget
{
    public enum NotificationWidgetType
    {
        Guid = -1,
        AlertNotification = 0,
        MyAlerts = 1
    }
}
