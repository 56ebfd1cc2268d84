/*
 * Replaces the set of columns an alert notification widget shows with the properties listed in the
 * request. The handler loads the widget and its existing AlertNotificationColumn rows. It removes
 * rows whose property is not requested and adds rows for requested properties that have none yet,
 * then saves once. Properties present in both lists keep their existing rows untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Application.Common.Exceptions;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands
{
    public class SetAlertNofiticationWidgetColumnsCommand : IRequest
    {
        public Guid WidgetID { get; set; }
        /// <summary>
        /// This is a get-only list initialised empty, which callers fill in place. Sending it empty
        /// removes every current column and adds none.
        /// </summary>
        public List<AlertNotificationProperty> AlertNotificationProperties { get; } = new List<AlertNotificationProperty>();

        public class SetAlertNofiticationWidgetColumnsCommandHandler : IRequestHandler<SetAlertNofiticationWidgetColumnsCommand>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;

            public SetAlertNofiticationWidgetColumnsCommandHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext)
            {
                m_OnSiteCompanionDBContext = onSiteCompanionDBContext;
            }

            public async Task<Unit> Handle(SetAlertNofiticationWidgetColumnsCommand request, CancellationToken cancellationToken)
            {
                // OfType restricts the lookup to alert widgets, so an ID that belongs to another
                // widget type also ends in NotFoundException.
                var _Widget = await m_OnSiteCompanionDBContext.NotificationWidgetInfos
                                                    .OfType<AlertNotificationWidgetInfo>()
                                                    .Where(x => x.WidgetID == request.WidgetID)
                                                    .FirstOrDefaultAsync(cancellationToken);
                if (_Widget == null)
                {
                    throw new NotFoundException(typeof(AlertNotificationWidgetInfo), request.WidgetID);
                }

                var _CurrentColumns = await m_OnSiteCompanionDBContext.AlertNotificationColumns
                                                    .Where(x => x.Widget.WidgetID == request.WidgetID)
                                                    .ToListAsync(cancellationToken);

                // Clean up columns that the user doesn't want to see
                _CurrentColumns.Where(x => !request.AlertNotificationProperties.Contains(x.Column)).ToList().ForEach(x =>
                {
                    m_OnSiteCompanionDBContext.AlertNotificationColumns.Remove(x);
                });

                // Add new columns that the user does want to see
                var _NewColumns = request.AlertNotificationProperties.Where(x => _CurrentColumns.All(y => y.Column != x)).Select(x => new AlertNotificationColumn(_Widget, x));
                
                m_OnSiteCompanionDBContext.AlertNotificationColumns.AddRange(_NewColumns);
                await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);

                return Unit.Value;
            }
        }
    }
}
