/*
 * Carries an alert widget to callers: the base widget fields plus a refresh interval and two
 * lists, the filter user IDs and the shown alert properties, filled at construction.
 */
using System.Collections.Generic;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget
{
    public class AlertWidgetDto:NotificationWidgetDto
    {
        public List<System.Guid> FilterUserIDs { get;  } = new List<System.Guid>();
        public List<AlertNotificationProperty> AlertNotificationProperties { get; } = new List<AlertNotificationProperty>();

        public AlertWidgetDto(IEnumerable<System.Guid> filterUsers, IEnumerable<AlertNotificationProperty> alertNotificationProperties)
        {
            // The lists are get-only but still mutable; a null argument makes AddRange throw
            // ArgumentNullException.
            FilterUserIDs.AddRange(filterUsers);
            AlertNotificationProperties.AddRange(alertNotificationProperties);
        }

        public int RefreshInterval { get; set; }
    }
  
}
