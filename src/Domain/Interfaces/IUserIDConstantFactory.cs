/*
 * Supplies the ID of the configured client portal user.
 */
namespace FenvoRix.OnSite.Domain.Interfaces
{
    public interface IUserIDConstantFactory
    {
        Guid OscClientPortalUserId { get; }
    }
}
