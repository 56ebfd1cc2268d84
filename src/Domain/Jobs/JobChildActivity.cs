/*
 * Base of the three job activity kinds: job, service, assigned user, completion date and linked
 * messages. The active-job filter treats a null CompletionDate as still open.
 */
using FenvoRix.OnSite.Domain.Activities;

namespace FenvoRix.OnSite.Domain.Jobs
{
    public abstract class JobChildActivity
    {
        public Guid ActivityID { get; set; }
        public Guid JobID { get; set; }
        public Job Job { get; set; }
        public Guid ServiceID { get; set; }
        public Service Service { get; set; }
        public Guid UserID { get; set; }
        public DateTime? CompletionDate { get; set; }
        public ICollection<JobChildActivityMessageReference> MessageReferences { get; set; } = new List<JobChildActivityMessageReference>();
    }
}
