/*
 * Join row between a job and a message, keyed on both IDs.
 */
using FenvoRix.OnSite.Domain.Messages;

namespace FenvoRix.OnSite.Domain.Jobs
{
    public class JobMessageReference
    {
        public Guid JobID { get; set; }
        public Job Job { get; set; }
        public Guid MessageID { get; set; }
        public Message Message { get; set; }
    }
}
