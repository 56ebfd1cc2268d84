/*
 * A defect request raised for a job from the client portal, with its response state, who responded
 * and when, a note, and the ID of any defect it created.
 */
using FenvoRix.OnSite.Domain.Enumerations;

namespace FenvoRix.OnSite.Domain.Jobs
{
    public class JobClientPortalDefectRequest
    {
        public Guid DefectRequestID { get; set; }
        public Guid JobID { get; set; }
        public Job Job { get; set; }
        public ResponseStateEnum ResponseState { get; set; }
        public DateTime? RespondedOnUTC { get; set; }
        public string ResponseNote { get; set; }
        public string RespondedBy { get; set; }
        public Guid? CreatedDefectID { get; set; }
    }
}
