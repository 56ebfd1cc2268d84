/*
 * Join row between a client workflow activity and a message; the context keys it on both IDs
 * together.
 */
using FenvoRix.OnSite.Domain.Messages;

namespace FenvoRix.OnSite.Domain.Clients
{
    public class ClientWorkflowActivityMessageReference
    {
        public Guid ClientWorkflowActivityID { get; set; }
        public ClientWorkflowActivity ClientWorkflowActivity { get; set; }
        public Guid MessageID { get; set; }
        public Message Message { get; set; }
    }
}
