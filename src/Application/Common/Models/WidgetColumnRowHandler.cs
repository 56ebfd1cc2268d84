/*
 * Keeps each user's notification widgets numbered from zero, without gaps, within a column. It
 * reports the next free row, folds one column into another and renumbers a column. Renumbering
 * changes tracked entities only and nothing here saves, so changes persist only once the caller
 * saves the context.
 */
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Common.Models
{
    public class WidgetColumnRowHandler : IWidgetColumnRowHandler
    {
        private readonly IOnSiteCompanionDBContext m_OnSiteDbContext;

        public WidgetColumnRowHandler(IOnSiteCompanionDBContext onSiteDbContext) =>
            m_OnSiteDbContext = onSiteDbContext ?? throw new ArgumentNullException(nameof(onSiteDbContext));

        /// <summary>
        /// The count of stored widgets in the column doubles as the next row index while rows run
        /// from zero without gaps. For example, rows 0, 1 and 2 give 3. Widgets added but not yet
        /// saved are not counted.
        /// </summary>
        public Task<int> GetNextRowIndexAsync(User forUser, ColumnIndex forColumn, CancellationToken cancellationToken)
        {
            return m_OnSiteDbContext.NotificationWidgetInfos.CountAsync(x => x.User.UserID == forUser.UserID && x.ColumnIndex == forColumn, cancellationToken);
        }
        public void MergeColumns(User forWidgetContainer, ColumnIndex fromColumn, ColumnIndex intoColumn)
        {
            // Merging a column into itself would list each widget twice and number them wrongly,
            // so it does nothing.
            if (fromColumn == intoColumn)
                return;

            // Works on the user's loaded widget collection in memory, not on a database query.
            List<NotificationWidgetInfo> _WidgetsInDestinationColumn = forWidgetContainer.NotificationWidgetInfos.Where(x => x.ColumnIndex == intoColumn).OrderBy(x => x.RowIndex).ToList();
            List<NotificationWidgetInfo> _ColumnToDestroy = forWidgetContainer.NotificationWidgetInfos.Where(x => x.ColumnIndex == fromColumn).ToList();

            //Change all the "To Be Destroyed" column's widgets to the destination column, resequence after .
            _ColumnToDestroy.ForEach(x => x.ColumnIndex = intoColumn);
            // Source widgets go after the destination's widgets, in their own row order. For
            // example, destination rows 0 and 1 with source rows 0, 1 and 2 end up as 0 and 1,
            // then 2, 3 and 4.
            _WidgetsInDestinationColumn.AddRange(_ColumnToDestroy.OrderBy(x => x.RowIndex));

            //Resequence columns, ensuring no one sequence has the same value.
            _WidgetsInDestinationColumn.Select((widget, index) => new { widget, index }).ToList().ForEach(x => x.widget.RowIndex = x.index);
        }
        public void ResequenceWidgets(User forUser, ColumnIndex forColumn)
        {
            // Loads the column's stored widgets into the context so that Local holds them
            // alongside the widgets already tracked.
            m_OnSiteDbContext.NotificationWidgetInfos.Where(x => x.User.UserID == forUser.UserID && x.ColumnIndex == forColumn).Load();
            // Local leaves out widgets marked as deleted and matches the user by reference, so
            // forUser must be the tracked instance. Rows 0, 2 and 5 become 0, 1 and 2.
            m_OnSiteDbContext.NotificationWidgetInfos.Local.Where(x => x.User == forUser && x.ColumnIndex == forColumn).OrderBy(x => x.RowIndex).Select((widget, actualIndex) => new { widget, actualIndex }).ToList().ForEach(x => x.widget.RowIndex = x.actualIndex);
        }
    }
}
