/*
 * Layout-query DTO for a my-alerts widget, adding a refresh interval and a get-only, initially
 * empty list of my-alert properties to the base layout fields.
 */
using System.Collections.Generic;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public class LayoutMyAlertWidgetDto : LayoutWidgetInfoDto
    {
        public LayoutMyAlertWidgetDto()
        {
        }

        public int RefreshInterval { get; set; }

        public List<MyAlertNotificationProperty> AlertNotificationProperties { get; } =
            new List<MyAlertNotificationProperty>();
    }
}
