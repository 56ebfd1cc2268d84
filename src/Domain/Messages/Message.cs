/*
 * A message can reply to a parent and can have replies. It holds its sender, an optional service
 * provider, the client-portal sender's details and acknowledgement, recipients, documents, and
 * join rows to jobs, job activities, clients and workflow activities. The static expression finds
 * client-portal messages not yet acknowledged and can run in SQL. The extension method in this
 * namespace makes the same test on a loaded message.
 */
using System.Linq.Expressions;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Jobs;
using FenvoRix.OnSite.Domain.Users;

namespace FenvoRix.OnSite.Domain.Messages
{
    public class Message
    {
        public Guid MessageID { get; set; }
        /// <summary>
        /// Null for a message with no parent.
        /// </summary>
        public Guid? ParentMessageID { get; set; }
        public Message ParentMessage { get; set; }
        public ICollection<Message> ChildMessages { get; set; } = new List<Message>();
        public MessageTypeEnum MessageType { get; set; }
        public string Subject { get; set; }
        public string MessageText { get; set; }
        public bool PersistentAlert { get; set; }
        public bool NotifyEveryone { get; set; }
        public DateTime CreatedOnUTC { get; set; }
        public Guid FromUserId { get; set; }
        public User FromUser { get; set; }
        public Guid? ServiceProviderID { get; set; }
        public ServiceProvider ServiceProvider { get; set; }
        /// <summary>
        /// These four fields carry client-portal details; a null ClientPortalAcknowledgedOnUTC
        /// means the message is not yet acknowledged.
        /// </summary>
        public string ClientPortalFromName { get; set; }
        public string ClientPortalFromEmail { get; set; }
        public DateTime? ClientPortalAcknowledgedOnUTC { get; set; }
        public Guid? ClientPortalAcknowledgedByID { get; set; }
        public ICollection<MessageDocumentReference> DocumentReferences { get; set; } = new List<MessageDocumentReference>();
        public ICollection<MessageRecipient> MessageRecipients { get; set; } = new List<MessageRecipient>();
        public ICollection<JobMessageReference> JobMessageReferences { get; set; } = new List<JobMessageReference>();
        public ICollection<JobChildActivityMessageReference> JobChildActivityMessageReferences { get; set; } = new List<JobChildActivityMessageReference>();
        public ICollection<ClientMessageReference> ClientMessageReferences { get; set; } = new List<ClientMessageReference>();
        public ICollection<ClientWorkflowActivityMessageReference> ClientWorkflowActivityMessageReferences { get; set; } = new List<ClientWorkflowActivityMessageReference>();

        /// <summary>
        /// Returned as an expression so it can filter queries on the database. It tests only the
        /// date, not ClientPortalAcknowledgedByID.
        /// </summary>
        public static Expression<Func<Message, bool>> GetIsClientPortalUnAcknowledgedExpression() => m => m.ClientPortalAcknowledgedOnUTC == null;
    }
}
