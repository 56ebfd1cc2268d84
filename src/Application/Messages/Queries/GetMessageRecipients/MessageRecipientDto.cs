/*
 * Holds one recipient's user ID and the nullable dates on which the message was acknowledged and
 * opened.
 */
using System;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessageRecipients
{
    public class MessageRecipientDto
    {
        public Guid UserID { get; set; }

        public DateTime? AcknowlegedDate { get; set; }

        public DateTime? OpenedDate { get; set; }
    }
}
