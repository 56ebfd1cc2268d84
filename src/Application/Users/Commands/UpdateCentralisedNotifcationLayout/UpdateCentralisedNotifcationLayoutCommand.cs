/*
 * Stores a user's chosen centralised notification layout and folds widget columns together through
 * IWidgetColumnRowHandler according to that layout. The handler finds the user, sets the layout,
 * and makes zero, one or two merge calls depending on the layout value. It then commits everything
 * with a single SaveChangesAsync.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget;
using FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget;
using FenvoRix.OnSite.Domain.Users.Enumerations;
using MediatR;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.Users.Commands.UpdateCentralisedNotifcationLayout
{
    public class UpdateCentralisedNotifcationLayoutCommand : IRequest
    {
        public Guid UserID { get; set; }

        public CentralizedNotificationLayout Layout { get; set; }

        public class UpdateCentralisedNotifcationLayoutHandler : IRequestHandler<UpdateCentralisedNotifcationLayoutCommand>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public UpdateCentralisedNotifcationLayoutHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            public async Task<Unit> Handle(UpdateCentralisedNotifcationLayoutCommand request, CancellationToken cancellationToken)
            {
                var _User = await m_OnSiteDbContext.Users.FirstOrDefaultAsync(x => x.UserID == request.UserID, cancellationToken);
                // An unknown UserID is not an error: nothing changes and Unit is still returned.
                if (_User != null)
                {
                    _User.CentralizedNotificationLayout = request.Layout;

                     var _Widgets=await m_OnSiteDbContext.NotificationWidgetInfos.Where(x=>x.User.UserID==request.UserID).ToListAsync(cancellationToken);

                    // Every layout except Right runs the merge with C and B. Left also runs the B
                    // and A merge afterwards, so for Left both calls run in that order, while
                    // other non-Right layouts run only the first.
                    if (request.Layout != CentralizedNotificationLayout.Right )
                    {
                       m_WidgetColumnRowHandler.MergeColumns(_User, Domain.CentralisedNotification.ColumnIndex.C, Domain.CentralisedNotification.ColumnIndex.B);
                    }

                    if (request.Layout == CentralizedNotificationLayout.Left)
                    {
                        m_WidgetColumnRowHandler.MergeColumns(_User, Domain.CentralisedNotification.ColumnIndex.B, Domain.CentralisedNotification.ColumnIndex.A);
                    }

                    // One save commits the new layout together with whatever the merge calls
                    // changed on tracked entities, so a failure here persists neither.
                    await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);
                }

                return Unit.Value;
            }
        }
    }
}
