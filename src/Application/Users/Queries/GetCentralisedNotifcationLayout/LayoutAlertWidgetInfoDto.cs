/*
 * Layout-query DTO for an alert widget: the base layout fields plus a refresh interval, filter
 * user IDs and alert properties. The lists start empty and, being get-only, are filled by adding
 * to them.
 */
using System;
using System.Collections.Generic;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public class LayoutAlertWidgetInfoDto : LayoutWidgetInfoDto
    {
        public LayoutAlertWidgetInfoDto()
        {
        }

        public int RefreshInterval { get; set; }
        public List<Guid> FilterUserIDs { get; } = new List<Guid>();
        public List<AlertNotificationProperty> AlertNotificationProperties { get; } = new List<AlertNotificationProperty>();
    }
}
