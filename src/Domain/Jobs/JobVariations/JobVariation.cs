/*
 * A numbered variation to a job with its activities. Its optional approval code's Boolean1 decides
 * whether the active-job filter counts those activities.
 */
using FenvoRix.OnSite.Domain.Codes_and_Domains;

namespace FenvoRix.OnSite.Domain.Jobs.JobVariations
{
    public class JobVariation
    {
        public Guid JobVariationID { get; set; }
        public Guid JobID { get; set; }
        public int VariationNumber { get; set; }
        public string Description { get; set; }
        public Guid? VariationAppovalStateID { get; set; }
        public Code VariationAppovalState { get; set; }
        public ICollection<JobVariationActivity> JobVariationActivities { get; set; } = new List<JobVariationActivity>();

        /// <summary>
        /// VariationNumber 3 with Description "Extra door" gives "3: Extra door".
        /// </summary>
        public string GetDescription() => $"{VariationNumber}: {Description}";
    }
}
