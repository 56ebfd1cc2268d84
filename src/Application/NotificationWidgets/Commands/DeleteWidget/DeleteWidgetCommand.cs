/*
 * Deletes a notification widget by ID and has the row handler resequence the widgets left in the
 * same user's column. The removal and the resequencing are both staged on the context first. A
 * single SaveChangesAsync call then commits them together.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MediatR;
using FenvoRix.OnSite.Application.Common.Exceptions;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using Microsoft.EntityFrameworkCore;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.DeleteWidget
{
    public class DeleteWidgetCommand : IRequest
    {
        public Guid WidgetID { get; set; }

        public class DeleteWidgetCommandHandler : IRequestHandler<DeleteWidgetCommand>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public DeleteWidgetCommandHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            public async Task<Unit> Handle(DeleteWidgetCommand request, CancellationToken cancellationToken)
            {
                // User is included so that _Widget.User is loaded when it is passed to
                // ResequenceWidgets, rather than being left unset.
                var _Widget = await m_OnSiteDbContext.NotificationWidgetInfos.Include(x => x.User).FirstOrDefaultAsync(x => x.WidgetID == request.WidgetID, cancellationToken);
                // An unknown WidgetID is not treated as an error: nothing is removed or saved, and
                // the handler still returns Unit.
                if (_Widget != null)
                {
                    m_OnSiteDbContext.NotificationWidgetInfos.Remove(_Widget);
                    // This runs after Remove and before the save, so any changes it makes to
                    // tracked entities are committed in the same save as the deletion.
                    m_WidgetColumnRowHandler.ResequenceWidgets(_Widget.User, _Widget.ColumnIndex);
                    await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);
                }

                return Unit.Value;
            }
        }
    }
}
