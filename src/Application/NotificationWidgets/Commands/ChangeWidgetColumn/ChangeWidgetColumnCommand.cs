/*
 * Moves a notification widget, found by its ID, into another column for its user. It is appended
 * after the rows already in the target column, and the column it left is resequenced through the
 * row handler. One save persists both changes; an unknown widget ID changes nothing and still
 * completes.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.ChangeWidgetColumn
{
    //This will handle the event of change widget column
    public class ChangeWidgetColumnCommand : IRequest
    {
        public Guid WidgetID { get; set; }
        public ColumnIndex NewColumn { get; set; }
        public class ChangeWidgetColumnCommandHandler : IRequestHandler<ChangeWidgetColumnCommand, Unit>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public ChangeWidgetColumnCommandHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            public async Task<Unit> Handle(ChangeWidgetColumnCommand request, CancellationToken cancellationToken)
            {
                // User is eagerly loaded because it is passed to both row handler calls below.
                NotificationWidgetInfo? _WidgetInfo = await m_OnSiteDbContext.NotificationWidgetInfos.Include(x=>x.User).FirstOrDefaultAsync(x=>x.WidgetID == request.WidgetID, cancellationToken);
                if (_WidgetInfo != null)
                {
                    //set at the end to make sure it was not out of bounds
                    int _NextRowIndex = await m_WidgetColumnRowHandler.GetNextRowIndexAsync(_WidgetInfo.User, request.NewColumn, cancellationToken);

                    //record the old column
                    ColumnIndex _OldColumn = _WidgetInfo.ColumnIndex;

                    //Make it last in the row
                    _WidgetInfo.RowIndex = _NextRowIndex;
                    _WidgetInfo.ColumnIndex = request.NewColumn;

                    //Resequence the old column and then save all
                    m_WidgetColumnRowHandler.ResequenceWidgets(_WidgetInfo.User, _OldColumn);
                    await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);
                }
                return Unit.Value;
            }
        }
    }
}
