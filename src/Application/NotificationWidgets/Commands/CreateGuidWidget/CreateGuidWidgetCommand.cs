/*
 * Creates a GuidWidgetInfo notification widget for an existing user and returns its identifier. It
 * takes the same steps as alert widget creation: it looks up the user by ForUser and gets the next
 * left-column row index from IWidgetColumnRowHandler. It then adds the widget to
 * NotificationWidgetInfos and saves once. Only the concrete widget type differs, and both kinds
 * share the same NotificationWidgetInfos set.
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

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.CreateGuidWidget
{
    public class CreateGuidWidgetCommand : IRequest<Guid>
    {
        public Guid ForUser { get; set; }
        public string Title { get; set; }

        public class CreateGuidWidgetCommandHandler : IRequestHandler<CreateGuidWidgetCommand, Guid>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public CreateGuidWidgetCommandHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            public async Task<Guid> Handle(CreateGuidWidgetCommand request, CancellationToken cancellationToken)
            {
                User _User = await m_OnSiteDbContext.Users.FirstOrDefaultAsync(x => x.UserID == request.ForUser, cancellationToken);
                // An unknown ForUser ends the request with NotFoundException, so no row index is
                // requested and no widget is added.
                if(_User == null)
                {
                    throw new NotFoundException(typeof(User), request.ForUser);
                }

                // The row index is fetched before Add, so the widget being created is not yet on
                // the context when its position is picked.
                int _RowIndex = await m_WidgetColumnRowHandler.GetNextRowIndexAsync(_User, ColumnIndex.Left, cancellationToken);

                var _WidgetInfo = new GuidWidgetInfo
                {
                    User = _User,
                    ColumnIndex = ColumnIndex.Left,
                    RowIndex = _RowIndex,
                    Title = request.Title
                };

                m_OnSiteDbContext.NotificationWidgetInfos.Add(_WidgetInfo);
                await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);
                
                // The identifier is read only after the save completes.
                return _WidgetInfo.WidgetID;
            }
        }
    }
}
