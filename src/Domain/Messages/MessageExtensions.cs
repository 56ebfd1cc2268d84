namespace FenvoRix.OnSite.Domain.Messages
{
    public static class MessageExtensions
    {
        // An extension, so that a message that was not found (null) reads as not acknowledged instead of throwing.
        public static bool IsClientPortalAcknowledged(this Message message) => message?.ClientPortalAcknowledgedOnUTC != null;
    }
}
