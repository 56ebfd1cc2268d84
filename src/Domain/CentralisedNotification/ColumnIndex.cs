/*
 * The layout column a widget sits in; Left shares A's value.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification
{
    public enum ColumnIndex
    {
        A,
        B,
        C,
        Left = A
    }
}
