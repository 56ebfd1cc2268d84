/*
 * Manages the row order of a user's notification widgets within a column: the next free row,
 * merging one column into another, and renumbering after changes.
 */
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users;
using System.Threading;
using System.Threading.Tasks;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IWidgetColumnRowHandler
    {
        void ResequenceWidgets(User forUser, ColumnIndex forColumn);
        Task<int> GetNextRowIndexAsync(User forUser, ColumnIndex forColumn, CancellationToken cancellationToken);
        void MergeColumns(User forWidgetContainer, ColumnIndex fromColumn, ColumnIndex intoColumn);
    }
}
