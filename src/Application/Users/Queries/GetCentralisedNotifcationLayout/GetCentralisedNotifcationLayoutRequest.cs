/*
 * Builds a user's centralised notification dashboard as a MediatR query: the nested handler reads
 * the user's stored layout, then every notification widget row owned by that user, plus the
 * filter-user and column rows tied to those widget IDs. Each widget entity becomes a DTO chosen by
 * its runtime type, with alert-specific or my-alerts-specific fields copied first. The fields
 * shared by all widgets are filled in afterwards. A missing user stops the query with a
 * NotFoundException before any widget is read.
 */
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;
using FenvoRix.OnSite.Domain.Users;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Users.Queries.GetCentralisedNotifcationLayout
{
    public class GetCentralisedNotifcationLayoutRequest
        : IRequest<CentralizedNotificationLayoutDto>
    {
        /// <summary>
        /// ID of the user whose layout and widgets are returned; it filters both the user lookup
        /// and the widget query.
        /// </summary>
        public Guid ForUser { get; set; }

        public class GetCentralisedNotifcationLayoutRequestHandler
            : IRequestHandler<GetCentralisedNotifcationLayoutRequest, CentralizedNotificationLayoutDto>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;

            /// <summary>
            /// Maps each widget entity's exact runtime type to the enum sent to clients; lookups
            /// use GetType(), so a subclass of a listed type does not match its base entry.
            /// </summary>
            private readonly Dictionary<Type, LayoutWidgetType> m_WidgetTypeMappings
                = new Dictionary<Type, LayoutWidgetType>
                {
                    { typeof(GuidWidgetInfo), LayoutWidgetType.Guid },
                    { typeof(AlertNotificationWidgetInfo), LayoutWidgetType.AlertNotification },
                    { typeof(MyAlertsNotificationWidgetInfo), LayoutWidgetType.MyAlerts }
                };

            public GetCentralisedNotifcationLayoutRequestHandler(IOnSiteCompanionDBContext onSiteDbContext)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
            }

            public async Task<CentralizedNotificationLayoutDto> Handle(GetCentralisedNotifcationLayoutRequest request, CancellationToken cancellationToken)
            {
                // Projects only the layout column into an anonymous object, so the result is null
                // only when no user row matches, even if the stored layout itself is null.
                var userEntity = await m_OnSiteDbContext.Users
                    .Where(x => x.UserID == request.ForUser)
                    .Select(x => new
                    {
                        x.CentralizedNotificationLayout
                    }).FirstOrDefaultAsync();
                if (userEntity == null)
                {
                    throw new NotFoundException(typeof(User), request.ForUser);
                }

                // Loads every widget the user owns, of any subtype; if there are none, the loop
                // below adds nothing and only the layout is returned.
                var widgetInfos = await m_OnSiteDbContext.NotificationWidgetInfos
                    .Where(x => x.User.UserID == request.ForUser)
                    .ToListAsync();

                // The WidgetIDs of the in-memory list are used as a Contains filter, so this and
                // the next two queries fetch only rows for this user's widgets, and return nothing
                // when the list is empty.
                var alertWidgetInfos = await m_OnSiteDbContext.AlertNotificationWidgetInfoFilterUser
                    .Where(x => widgetInfos.Select(w => w.WidgetID).Contains(x.WidgetID))
                    .ToListAsync();

                var alertColumns = await m_OnSiteDbContext.AlertNotificationColumns
                    .Where(x => widgetInfos.Select(w => w.WidgetID).Contains(x.WidgetID))
                    .ToListAsync();

                var myAlertColumns = await m_OnSiteDbContext.MyAlertsNotificationWidgetColumn
                    .Where(x => widgetInfos.Select(w => w.WidgetID).Contains(x.WidgetID))
                    .ToListAsync();

                var retVal = new CentralizedNotificationLayoutDto
                {
                    Layout = userEntity.CentralizedNotificationLayout
                };
                // Widgets are added in the order the query returned them; no explicit ordering is
                // applied, and Row and Column carry the placement.
                foreach (var widgetInfo in widgetInfos)
                {
                    LayoutWidgetInfoDto layoutWidgetInfo;
                    switch (widgetInfo)
                    {
                        case AlertNotificationWidgetInfo alertNotificationWidgetInfo:
                            // Alert
                            var layoutAlertWidgetInfo = new LayoutAlertWidgetInfoDto
                            {
                                RefreshInterval = alertNotificationWidgetInfo.RefreshInterval
                            };
                            // Only the IDs of the filter users are copied, in collection order.
                            layoutAlertWidgetInfo.FilterUserIDs.AddRange(
                                alertNotificationWidgetInfo.FilterUsers.Select(
                                    x => x.UserID));
                            layoutAlertWidgetInfo.AlertNotificationProperties.AddRange(
                                alertNotificationWidgetInfo.AlertNotificationColumns
                                    .Select(x => x.Column));

                            layoutWidgetInfo = layoutAlertWidgetInfo;
                            break;

                        case MyAlertsNotificationWidgetInfo myAlertsNotificationWidgetInfo:
                            var layoutMyalertWidget = new LayoutMyAlertWidgetDto
                            {
                                RefreshInterval = myAlertsNotificationWidgetInfo.RefreshInterval
                            };
                            layoutMyalertWidget.AlertNotificationProperties.AddRange(
                                myAlertsNotificationWidgetInfo.Columns
                                    .Select(x => x.Column));

                            layoutWidgetInfo = layoutMyalertWidget;
                            break;

                        // Any other widget type, such as GuidWidgetInfo, has no extra fields and
                        // gets the base DTO.
                        default:
                            layoutWidgetInfo = new LayoutWidgetInfoDto();
                            break;
                    }

                    // The shared fields are set after the switch, so every branch, including the
                    // default, receives them without repeating the code.
                    layoutWidgetInfo.Title = widgetInfo.Title;
                    layoutWidgetInfo.WidgetID = widgetInfo.WidgetID;
                    // The indexer throws KeyNotFoundException for a runtime type missing from the
                    // mapping, which fails the whole query rather than skipping that widget.
                    layoutWidgetInfo.WidgetType = m_WidgetTypeMappings[widgetInfo.GetType()];
                    layoutWidgetInfo.Row = widgetInfo.RowIndex;
                    layoutWidgetInfo.Column = widgetInfo.ColumnIndex;
                    retVal.WidgetInfoDtos.Add(layoutWidgetInfo);
                }

                return retVal;
            }
        }
    }
}
