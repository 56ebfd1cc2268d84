/*
 * A user's notification layout; Left is the default.
 */
namespace FenvoRix.OnSite.Domain.Users.Enumerations
{
    public enum CentralizedNotificationLayout
    {
        Left,
        Right
    }
}
