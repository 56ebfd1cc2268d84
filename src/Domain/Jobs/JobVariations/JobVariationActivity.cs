/*
 * A job child activity that also belongs to one variation.
 */
namespace FenvoRix.OnSite.Domain.Jobs.JobVariations
{
    public class JobVariationActivity : JobChildActivity
    {
        public Guid JobVariationID { get; set; }
        public JobVariation JobVariation { get; set; }
    }
}
