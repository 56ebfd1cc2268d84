/*
 * Same members in the same order, so the same numeric values, as the alert widget's property list,
 * but used by My Alerts columns.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.MyAlertsNotificationWidget
{
    public enum MyAlertNotificationProperty
    {
        HasAttatchments,
        HasReplies,
        Subject,
        MessageText,
        FromUserName,
        CreatedOnUTC,
        Messagerecipients,
        ActivityDescription,
        ContractNumber,
        EntityName,
        SiteAddress
    }
}
