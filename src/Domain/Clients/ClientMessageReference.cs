/*
 * Join row between a client and a message, keyed on both IDs, so each pair occurs once.
 */
using FenvoRix.OnSite.Domain.Messages;

namespace FenvoRix.OnSite.Domain.Clients
{
    public class ClientMessageReference
    {
        public Guid ClientID { get; set; }
        public Client Client { get; set; }
        public Guid MessageID { get; set; }
        public Message Message { get; set; }
    }
}
