/*
 * Drops sub-millisecond ticks and keeps the Kind: there are 10,000 ticks per millisecond, so
 * 12,345,678 ticks become 12,340,000.
 */
namespace FenvoRix.OnSite.Domain.Extensions
{
    public static class DateTimeExtensions
    {
        public static DateTime FloorMilliseconds(this DateTime dateTime) =>
            new DateTime(dateTime.Ticks - dateTime.Ticks % TimeSpan.TicksPerMillisecond, dateTime.Kind);
    }
}
