/*
 * Moves a notification widget to a new row inside its current column. The widget is first taken
 * out of the sequence, then the widgets at or after the target row are shifted down. The whole
 * column is renumbered 0, 1, 2… before one save; an unknown widget ID changes nothing.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users;
using MediatR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.NotificationWidgets.Commands.ChangeWidgetRow
{
    public class ChangeWidgetRowCommand : IRequest
    {
        public Guid WidgetID { get; set; }
        public int NewRow { get; set; }

        public class ChangeWidgetRowCommandHandler : IRequestHandler<ChangeWidgetRowCommand, Unit>
        {
            private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;
            private readonly IWidgetColumnRowHandler m_WidgetColumnRowHandler;

            public ChangeWidgetRowCommandHandler(IOnSiteCompanionDBContext onSiteDbContext, IWidgetColumnRowHandler widgetColumnRowHandler)
            {
                m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));
                m_WidgetColumnRowHandler = widgetColumnRowHandler ?? throw new ArgumentNullException(nameof(widgetColumnRowHandler));
            }

            public async Task<Unit> Handle(ChangeWidgetRowCommand request, CancellationToken cancellationToken)
            {
                NotificationWidgetInfo? _WidgetInfo = await m_OnSiteDbContext.NotificationWidgetInfos.Include(x=>x.User).FirstOrDefaultAsync(x=>x.WidgetID == request.WidgetID, cancellationToken);
                if (_WidgetInfo != null)
                {
                    // Loads every widget of the same user and column. Because the context tracks
                    // entities, the moved widget is the same instance inside this list.
                    List<NotificationWidgetInfo> _WidgetList = await m_OnSiteDbContext.NotificationWidgetInfos.Where(x=>x.User == _WidgetInfo.User && x.ColumnIndex == _WidgetInfo.ColumnIndex).ToListAsync(cancellationToken);
                    // Closes the gap the widget leaves: with rows 0,1,2,3 and the widget at 1, the
                    // others end up at 0,1,2.
                    _WidgetList.Where(x=> x.RowIndex > _WidgetInfo.RowIndex).ToList().ForEach(x=> x.RowIndex--);
                    // Opens a slot at NewRow: moving from row 3 to row 1 (others at 0,1,2) shifts
                    // 1,2 to 2,3. Any bump to the widget itself is overwritten on the next line.
                    _WidgetList.Where(x=> x.RowIndex >= request.NewRow).ToList().ForEach(x=> x.RowIndex++);
                    _WidgetInfo.RowIndex = request.NewRow;
                    // Renumbers by sorted order so rows stay gapless from 0. An out-of-range
                    // NewRow such as 10 in a four-widget column ends as row 3, and a negative one
                    // ends as row 0.
                    _WidgetList.OrderBy(x => x.RowIndex)
                        .Select((widget, actualIndex) => (widget, actualIndex))
                        .ToList()
                        .ForEach(x => x.widget.RowIndex = x.actualIndex);
                    await m_OnSiteDbContext.SaveChangesAsync(cancellationToken);
                }
                return Unit.Value;
            }
        }
    }

}
