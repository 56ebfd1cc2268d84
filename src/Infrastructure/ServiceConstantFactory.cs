/*
 * Exposes the defect service ID from settings. It reads settings on every access, so it reflects
 * later changes to that shared object.
 */
namespace FenvoRix.OnSite.Infrastructure
{
    public class ServiceConstantFactory : IServiceConstantFactory
    {
        private readonly OnSiteCompanionSettings m_Settings;

        public ServiceConstantFactory(OnSiteCompanionSettings settings) => m_Settings = settings ?? throw new ArgumentNullException(nameof(settings));

        public Guid DefectServiceId => m_Settings.DefectServiceId;
    }
}
