/*
 * A user's name, notification layout and widgets. The full name is built the same way as a query
 * expression and in memory.
 */
using System.Linq.Expressions;
using FenvoRix.OnSite.Domain.CentralisedNotification;
using FenvoRix.OnSite.Domain.Users.Enumerations;

namespace FenvoRix.OnSite.Domain.Users
{
    public class User
    {
        public Guid UserID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public CentralizedNotificationLayout CentralizedNotificationLayout { get; set; }
        public ICollection<NotificationWidgetInfo> NotificationWidgetInfos { get; set; } = new List<NotificationWidgetInfo>();

        /// <summary>
        /// Expression form, so the name can be built inside a query; "First" and "Last" give "First
        /// Last".
        /// </summary>
        public static Expression<Func<User, string>> GetUserInternalFullNameExpression() => x => x.FirstName + " " + x.LastName;

        /// <summary>
        /// Same concatenation in memory; a null FirstName with "Last" gives " Last".
        /// </summary>
        public string GetUserInternalFullName() => FirstName + " " + LastName;

        // A user has one stored name, shown the same way outside the company.
        public string GetUserExternalFullName() => GetUserInternalFullName();
    }
}
