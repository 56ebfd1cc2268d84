/*
 * Updates the title and refresh interval of an existing alert notification widget. The handler
 * loads the widget through the alert subtype filter and overwrites both fields from the request.
 * It then saves and returns Unit.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using MediatR;
using FenvoRix.OnSite.Application.Common.Interfaces;
using Microsoft.EntityFrameworkCore;
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands
{
    public class UpdateAlertNotificationWidgetCommand : IRequest
    {
        public Guid WidgetID { get; set; }
        public int RefreshInterval { get; set; }
        public string Title { get; set; }

        public class UpdateAlertNotificationWidgetCommandHandler : IRequestHandler<UpdateAlertNotificationWidgetCommand>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public UpdateAlertNotificationWidgetCommandHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
            }

            public async Task<Unit> Handle(UpdateAlertNotificationWidgetCommand request, CancellationToken cancellationToken)
            {
                // A widget with this ID but another type is filtered out by OfType and reported as
                // not found. The exception names the base NotificationWidgetInfo type, not the
                // alert subtype.
                var _Widget = await m_OnSiteCompanionDBContext.NotificationWidgetInfos
                                                    .OfType<AlertNotificationWidgetInfo>()
                                                    .FirstOrDefaultAsync(x => x.WidgetID == request.WidgetID, cancellationToken);
                if(_Widget == null)
                {
                    throw new NotFoundException(typeof(NotificationWidgetInfo), request.WidgetID);
                }

                // Both values are copied as given. The interval is not range-checked, and a null
                // Title replaces the current one.
                _Widget.RefreshInterval = request.RefreshInterval;
                _Widget.Title = request.Title;
                // No explicit Update call is made, so this relies on the context tracking the
                // widget it returned above.
                await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);

                return Unit.Value;
            }
        }
    }
}
