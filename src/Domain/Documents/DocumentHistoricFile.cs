/*
 * An earlier file of a document: its path and a cached last-write time.
 */
namespace FenvoRix.OnSite.Domain.Documents
{
    public class DocumentHistoricFile
    {
        public Guid DocumentHistoricFileID { get; set; }
        public string OnSitePath { get; set; }
        public DateTime? FileLastWriteTimeUtcCache { get; set; }
    }
}
