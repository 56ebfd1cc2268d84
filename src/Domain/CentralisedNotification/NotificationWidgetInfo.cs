/*
 * Base of every widget kind, all stored in one table keyed by WidgetID: owning user, layout column
 * and row, and title.
 */
using FenvoRix.OnSite.Domain.Users;

namespace FenvoRix.OnSite.Domain.CentralisedNotification
{
    public abstract class NotificationWidgetInfo
    {
        public Guid WidgetID { get; set; }
        public Guid UserID { get; set; }
        public User User { get; set; }
        public ColumnIndex ColumnIndex { get; set; }
        public int RowIndex { get; set; }
        public string Title { get; set; }
    }
}
