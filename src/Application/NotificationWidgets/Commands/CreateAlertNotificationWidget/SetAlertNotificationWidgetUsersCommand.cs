/*
 * Replaces the stored user filter of one alert notification widget with the user IDs in the
 * request, as a MediatR command and its handler. The handler loads the widget's current filter
 * rows, removes those whose user is not requested, adds rows for requested users that have none
 * yet, and then saves.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using MediatR;
using Microsoft.EntityFrameworkCore;
using FenvoRix.OnSite.Domain.Users;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateAlertNotificationWidget
{
    public class SetAlertNotificationWidgetUsersCommand : IRequest
    {
        public Guid WidgetID { get; set; }
        /// <summary>
        /// Get-only and starts empty, so callers add IDs to it. An empty list leaves the widget
        /// with no filter users.
        /// </summary>
        public List<Guid> UserIDs { get; } = new List<Guid>();

        public class SetAlertNotificationWidgetUsersCommandHandler : IRequestHandler<SetAlertNotificationWidgetUsersCommand>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public SetAlertNotificationWidgetUsersCommandHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }

            public async Task<Unit> Handle(SetAlertNotificationWidgetUsersCommand request, CancellationToken cancellationToken)
            {
                // Rows are matched through their AlertNotificationWidgetInfo's WidgetID. The
                // removal and addition steps both compare against this one loaded list.
                var _ExistingFilterUsers = await m_OnSiteCompanionDBContext.AlertNotificationWidgetInfoFilterUser.Where(x => x.AlertNotificationWidgetInfo.WidgetID == request.WidgetID).ToListAsync();

                // Remove users filters that are no longer in the request list
                _ExistingFilterUsers.Where(x => !request.UserIDs.Contains(x.UserID)).ToList().ForEach(x =>
                {
                    m_OnSiteCompanionDBContext.AlertNotificationWidgetInfoFilterUser.Remove(x);
                });

                // Add new users filters that are in the list but not in the database yet.
                var _NewFilterUsers = request.UserIDs.Where(x => !_ExistingFilterUsers.Any(y => y.UserID == x))
                                                        .Select(x => new AlertNotificationWidgetInfoFilterUser()
                                                        {
                                                            UserID = x,
                                                            WidgetID = request.WidgetID
                                                        }).ToList();
                // Example: stored users {A, B} and requested {B, C} give A removed and C added,
                // while B's row is left unchanged.
                m_OnSiteCompanionDBContext.AlertNotificationWidgetInfoFilterUser.AddRange(_NewFilterUsers);


                // Removals and additions are only tracked until this single save persists them
                // together.
                await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);
                return Unit.Value;
            }
        }
    }
}
