/*
 * Join row between any kind of job child activity and a message, keyed on both IDs together.
 */
using FenvoRix.OnSite.Domain.Messages;

namespace FenvoRix.OnSite.Domain.Jobs
{
    public class JobChildActivityMessageReference
    {
        public Guid JobChildActivityID { get; set; }
        public JobChildActivity JobChildActivity { get; set; }
        public Guid MessageID { get; set; }
        public Message Message { get; set; }
    }
}
