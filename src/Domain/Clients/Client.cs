/*
 * A client and its linked messages, reached through join rows; the list starts empty.
 */
namespace FenvoRix.OnSite.Domain.Clients
{
    public class Client
    {
        public Guid ClientID { get; set; }
        public string ClientName { get; set; }
        public ICollection<ClientMessageReference> MessageReferences { get; set; } = new List<ClientMessageReference>();
    }
}
