/*
 * Exposes the client portal user ID from settings, read on every access. Construction throws if
 * settings are null.
 */
using FenvoRix.OnSite.Domain.Interfaces;

namespace FenvoRix.OnSite.Infrastructure
{
    public class UserIDConstantFactory : IUserIDConstantFactory
    {
        private readonly OnSiteCompanionSettings m_Settings;

        public UserIDConstantFactory(OnSiteCompanionSettings settings) => m_Settings = settings ?? throw new ArgumentNullException(nameof(settings));

        public Guid OscClientPortalUserId => m_Settings.OscClientPortalUserId;
    }
}
