/*
 * Kinds of message: alert, composed message, or client portal.
 */
namespace FenvoRix.OnSite.Domain.Messages
{
    public enum MessageTypeEnum
    {
        Alert,
        ComposedMessage,
        ClientPortal
    }
}
