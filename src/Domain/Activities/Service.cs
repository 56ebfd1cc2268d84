/*
 * Holds a service's ID, its description and a separate name for clients.
 */
namespace FenvoRix.OnSite.Domain.Activities
{
    public class Service
    {
        public Guid ServiceID { get; set; }
        public string Description { get; set; }
        public string ClientFriendlyName { get; set; }
    }
}
