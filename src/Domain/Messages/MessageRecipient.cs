/*
 * One recipient of a message, keyed on message and user, with the dates they opened and
 * acknowledged it; null means not yet.
 */
using FenvoRix.OnSite.Domain.Users;

namespace FenvoRix.OnSite.Domain.Messages
{
    public class MessageRecipient
    {
        public Guid MessageID { get; set; }
        public Message Message { get; set; }
        public Guid UserID { get; set; }
        public User User { get; set; }
        public DateTime? OpenedDate { get; set; }
        public DateTime? AcknowlegedDate { get; set; }
    }
}
