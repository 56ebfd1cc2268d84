/*
 * A defect on a job, stored in the same table as the other job child activities: its order, type
 * and category, forecast dates and duration, assigned service provider, texts, back-charge details
 * and locations.
 */
namespace FenvoRix.OnSite.Domain.Jobs.DefectActivities
{
    public class DefectActivity : JobChildActivity
    {
        public int Sequence { get; set; }
        public Guid DefectTypeId { get; set; }
        public Guid DefectCategoryId { get; set; }
        public DateTime ForecastedStartDate { get; set; }
        public DateTime ForecastedCompletionDate { get; set; }
        public int Duration { get; set; }
        public Guid? ServiceProviderID { get; set; }
        public string DefectDescription { get; set; }
        public string DefectAction { get; set; }
        public string DefectDetail { get; set; }
        /// <summary>
        /// BackChargedAmount and BackChargedServiceProviderId are nullable and are set separately
        /// from this flag.
        /// </summary>
        public bool IsBackCharged { get; set; }
        public decimal? BackChargedAmount { get; set; }
        public Guid? BackChargedServiceProviderId { get; set; }
        public string CreatedBy { get; set; }
        /// <summary>
        /// Each location can appear only once per defect, because the context keys locations on
        /// both IDs.
        /// </summary>
        public ICollection<DefectActivityLocation> Locations { get; set; } = new List<DefectActivityLocation>();
    }
}
