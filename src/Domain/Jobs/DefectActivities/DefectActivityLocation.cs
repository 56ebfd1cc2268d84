/*
 * Links a defect activity to a location ID; together the two IDs form the key.
 */
namespace FenvoRix.OnSite.Domain.Jobs.DefectActivities
{
    public class DefectActivityLocation
    {
        public Guid DefectActivityID { get; set; }
        public DefectActivity DefectActivity { get; set; }
        public Guid LocationId { get; set; }
    }
}
