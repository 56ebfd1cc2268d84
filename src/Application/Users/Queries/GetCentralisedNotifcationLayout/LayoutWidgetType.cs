/*
 * Numbers the layout widget kinds, with explicit values starting at -1.
 */
using System;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public enum LayoutWidgetType
    {
        Guid = -1,
        AlertNotification = 0,
        MyAlerts = 1
    }
}
