/*
 * Answers a query for one notification widget by its ID, returning a DTO whose concrete type
 * matches the stored widget's subtype. The handler reads the widget and its owner's user ID in one
 * untracked query. For alert or my-alerts widgets it then runs extra queries for their lists and
 * takes their refresh interval. A guid widget gets only the base DTO. Shared fields such as
 * position and title are copied onto whichever DTO was built.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Queries.GetNotificationWidget
{
    public class GetNotificationWidgetRequest:IRequest<NotificationWidgetDto>
    {
        public Guid WidgetID { get; set; }

        public class GetNotificationWidgetRequestHandler:IRequestHandler<GetNotificationWidgetRequest,NotificationWidgetDto>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;

            public GetNotificationWidgetRequestHandler(IOnSiteCompanionDBContext onSiteDbContext)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
            }

            public async Task<NotificationWidgetDto> Handle(GetNotificationWidgetRequest request, CancellationToken cancellationToken)
            {
                // Projecting the owner's UserID alongside the entity fetches it in the same query
                // without loading the User navigation; AsNoTracking fits because nothing here is
                // saved.
                var _WidgetDto = await m_OnSiteDbContext.NotificationWidgetInfos.Where(x => x.WidgetID == request.WidgetID)
                    .Select(widget=>new{widget, widget.User.UserID}).AsNoTracking()
                    .FirstOrDefaultAsync(cancellationToken);
                // An unknown ID ends the request with a NotFoundException naming the
                // NotificationWidgetInfo type and the requested ID.
                if (_WidgetDto == null)
                {
                    throw new NotFoundException(typeof(NotificationWidgetInfo), request.WidgetID);
                }

                NotificationWidgetDto _Result = null;

                // The type test relies on the query materialising the derived widget class, so
                // subtype-only fields such as RefreshInterval are reachable.
                if (_WidgetDto.widget is AlertNotificationWidgetInfo _AlertWidget)
                {
                    // Filter users come from a separate table keyed directly by WidgetID, while
                    // alert columns are matched through the Widget navigation; either list can be
                    // empty.
                    var _FilterUsers = await m_OnSiteDbContext.AlertNotificationWidgetInfoFilterUser
                        .Where(x => x.WidgetID == request.WidgetID).Select(x=>x.User.UserID)
                        .ToListAsync(cancellationToken);
                    var _Properties = await m_OnSiteDbContext.AlertNotificationColumns
                        .Where(x => x.Widget.WidgetID == request.WidgetID).Select(x=>x.Column)
                        .ToListAsync(cancellationToken);

                    _Result = new AlertWidgetDto(_FilterUsers, _Properties)
                              {
                        WidgetType = NotificationWidgetType.AlertNotification,
                        RefreshInterval = _AlertWidget.RefreshInterval
                                  };
                }

                if (_WidgetDto.widget is MyAlertsNotificationWidgetInfo _MyAlertsWidget)
                {
                    var _Columns = await m_OnSiteDbContext.MyAlertsNotificationWidgetColumn
                        .Where(x => x.Widget.WidgetID == request.WidgetID).Select(x=>x.Column)
                        .ToListAsync(cancellationToken);

                    _Result = new MyAlertWidgetDto(_Columns)
                              {
                        WidgetType = NotificationWidgetType.MyAlerts,
                        RefreshInterval = _MyAlertsWidget.RefreshInterval
                                  };
                }
             
                if (_WidgetDto.widget is GuidWidgetInfo)
                {
                    _Result = new NotificationWidgetDto
                              {
                        WidgetType = NotificationWidgetType.Guid
                                  };
                }

                // The common fields are set after the type branches, so each DTO subtype gets them
                // from one place; Column carries the ColumnIndex value rather than a number.
                _Result.WidgetID = _WidgetDto.widget.WidgetID;
                _Result.UserID = _WidgetDto.UserID;
                _Result.Column = _WidgetDto.widget.ColumnIndex;
                _Result.Row = _WidgetDto.widget.RowIndex;
                _Result.Title = _WidgetDto.widget.Title;
                return _Result;
            }
        }
    }
}
