/*
 * Message and job properties an alert widget can show as columns; the value is part of each
 * column's key.
 */
namespace FenvoRix.OnSite.Domain.CentralisedNotification.AlertNotificationWidget
{
    public enum AlertNotificationProperty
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
