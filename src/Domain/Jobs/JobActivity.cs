/*
 * A plain job activity with no fields beyond the shared ones.
 */
namespace FenvoRix.OnSite.Domain.Jobs
{
    public class JobActivity : JobChildActivity
    {
    }
}
