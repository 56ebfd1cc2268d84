/*
 * Creates an alert notification widget for an existing user and returns its identifier. The
 * handler first loads the user, then asks the injected column/row handler for a row index in the
 * left column. It then adds a new AlertNotificationWidgetInfo with that position and the requested
 * title, and saves once. The row index is fetched before the widget is added, so the new widget is
 * not yet on the context when its position is chosen.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users;
using Microsoft.EntityFrameworkCore;
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateAlertNotificationWidget
{
    public class CreateAlertNotificationWidgetCommand : IRequest<Guid>
    {
        public Guid ForUser { get; set; }
        public string Title { get; set; }

        public class CreateAlertNotificationWidgetCommandHandler : IRequestHandler<CreateAlertNotificationWidgetCommand, Guid>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public CreateAlertNotificationWidgetCommandHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            /// <summary>
            /// The handler throws NotFoundException when ForUser matches no user. This happens
            /// before any row index is computed or anything is added, so nothing is saved in that
            /// case.
            /// </summary>
            public async Task<Guid> Handle(CreateAlertNotificationWidgetCommand request, CancellationToken cancellationToken)
            {
                User _User = await m_OnSiteDbContext.Users.FirstOrDefaultAsync(x => x.UserID == request.ForUser, cancellationToken);
                if (_User == null)
                {
                    throw new NotFoundException(typeof(User), request.ForUser);
                }

                int _RowIndex = await m_WidgetColumnRowHandler.GetNextRowIndexAsync(_User, ColumnIndex.Left, cancellationToken);

                // New alert widgets always start in the left column, and only the row comes from
                // the row handler. Title is copied exactly as given, including null, with no
                // length or content check here.
                var _AlertNotificationWidget = new AlertNotificationWidgetInfo
                {
                    User = _User,
                    ColumnIndex = ColumnIndex.Left,
                    RowIndex = _RowIndex,
                    Title = request.Title
                };

                m_OnSiteDbContext.NotificationWidgetInfos.Add(_AlertNotificationWidget);
                await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);

                // WidgetID is read after SaveChangesAsync, so it reflects the entity's key as it
                // stands once the save has completed.
                return _AlertNotificationWidget.WidgetID;
            }
        }
    }
}
