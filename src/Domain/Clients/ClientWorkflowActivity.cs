/*
 * One activity in a client workflow, tied to the service it performs and to its messages through
 * join rows. The context keys it on ActivityID.
 */
using FenvoRix.OnSite.Domain.Activities;

namespace FenvoRix.OnSite.Domain.Clients
{
    public class ClientWorkflowActivity
    {
        public Guid ActivityID { get; set; }
        public Guid ClientWorkflowID { get; set; }
        public ClientWorkflow ClientWorkflow { get; set; }
        public Guid ServiceID { get; set; }
        public Service Service { get; set; }
        public ICollection<ClientWorkflowActivityMessageReference> MessageReferences { get; set; } = new List<ClientWorkflowActivityMessageReference>();
    }
}
