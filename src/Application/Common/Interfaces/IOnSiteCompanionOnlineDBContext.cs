namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    // The central ("online") database: the same sets as the local one.
    public interface IOnSiteCompanionOnlineDBContext : IOnSiteCompanionDBContext
    {
    }
}
