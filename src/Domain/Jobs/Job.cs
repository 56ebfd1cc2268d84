/*
 * A job belongs to a client and a site address and holds three kinds of child activity plus its
 * variations. The static methods return expression trees, not delegates, so EF Core can translate
 * them into SQL when they are passed to Where on Jobs.
 */
using System.Linq.Expressions;
using FenvoRix.OnSite.Domain.Clients;
using FenvoRix.OnSite.Domain.Common;
using FenvoRix.OnSite.Domain.Jobs.DefectActivities;
using FenvoRix.OnSite.Domain.Jobs.JobVariations;

namespace FenvoRix.OnSite.Domain.Jobs
{
    public class Job
    {
        public Guid JobID { get; set; }
        public string ContractNo { get; set; }
        public Guid ClientID { get; set; }
        public Client Client { get; set; }
        public Guid SiteAddressID { get; set; }
        public Address SiteAddress { get; set; }
        public ICollection<JobMessageReference> MessageReferences { get; set; } = new List<JobMessageReference>();
        public ICollection<JobActivity> JobActivities { get; set; } = new List<JobActivity>();
        public ICollection<DefectActivity> DefectActivities { get; set; } = new List<DefectActivity>();
        public ICollection<JobVariation> JobVariations { get; set; } = new List<JobVariation>();

        /// <summary>
        /// A job matches if any job activity, defect activity or variation activity is assigned to
        /// a user in forUsers; an empty list matches no job.
        /// </summary>
        public static Expression<Func<Job, bool>> GetJobsForUserFilterExpression(IList<Guid> forUsers) =>
            j => j.JobActivities.Any(ja => forUsers.Any(u => ja.UserID == u)) ||
                 j.DefectActivities.Any(da => forUsers.Any(u => da.UserID == u)) ||
                 j.JobVariations.Any(jv => jv.JobVariationActivities.Any(jva => forUsers.Any(u => jva.UserID == u)));

        /// <summary>
        /// Same test as above, but only activities with no CompletionDate count. Variation
        /// activities count only under a variation whose approval code has Boolean1 equal to true;
        /// a false or null flag excludes that variation.
        /// </summary>
        public static Expression<Func<Job, bool>> GetActiveJobsForUserFilterExpression(IList<Guid> forUsers) =>
            j => j.JobActivities.Where(x => x.CompletionDate == null).Any(ja => forUsers.Any(u => ja.UserID == u)) ||
                 j.DefectActivities.Where(x => x.CompletionDate == null).Any(da => forUsers.Any(u => da.UserID == u)) ||
                 j.JobVariations.Where(x => x.VariationAppovalState.Boolean1 == true).Any(jv => jv.JobVariationActivities.Where(x => x.CompletionDate == null).Any(jva => forUsers.Any(u => jva.UserID == u)));
    }
}
