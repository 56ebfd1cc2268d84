namespace FenvoRix.OnSite.Infrastructure
{
    // What only a deployment knows: where its documents are, and the IDs of its defect service and client-portal user.
    public class OnSiteCompanionSettings
    {
        public string OnlineDocumentDirectory { get; set; }
        public string OfflineDocumentDirectory { get; set; }
        public string ActiveDocumentDirectory { get; set; }
        public Guid DefectServiceId { get; set; }
        public Guid OscClientPortalUserId { get; set; }
    }
}
