/*
 * A service provider's organisation name and optional preferred name.
 */
namespace FenvoRix.OnSite.Domain
{
    public class ServiceProvider
    {
        public Guid ServiceProviderID { get; set; }
        public string OrganisationName { get; set; }
        public string PreferredName { get; set; }

        /// <summary>
        /// Uses the preferred name unless it is null, empty or whitespace.
        /// </summary>
        public string GetOrganisationPreferredName() => string.IsNullOrWhiteSpace(PreferredName) ? OrganisationName : PreferredName;
    }
}
