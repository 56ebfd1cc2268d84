/*
 * A named workflow that belongs to one client, held as both ID and navigation.
 */
namespace FenvoRix.OnSite.Domain.Clients
{
    public class ClientWorkflow
    {
        public Guid ClientWorkflowID { get; set; }
        public string Name { get; set; }
        public Guid ClientID { get; set; }
        public Client Client { get; set; }
    }
}
