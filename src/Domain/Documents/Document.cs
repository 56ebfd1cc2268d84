/*
 * Record of an attached file: its relative path, version, type, who attached it and when, offline
 * availability, a note, last access, and a cached last-write time.
 */
namespace FenvoRix.OnSite.Domain.Documents
{
    public class Document
    {
        public Guid DocumentID { get; set; }
        public string Description { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// Relative path; the path generator joins it to a configured directory to get the file on
        /// disk.
        /// </summary>
        public string DocumentPath { get; set; }
        public Guid DocumentTypeID { get; set; }
        public DocumentType DocumentType { get; set; }
        public DateTime AttachedOn { get; set; }
        public string AttachedBy { get; set; }
        public DateTime? FileCreatedOn { get; set; }
        public bool AvailableOffline { get; set; }
        public string Note { get; set; }
        public DateTime FileLastAccessed { get; set; }
        public string FileLastAccessedBy { get; set; }
        /// <summary>
        /// Null until cached; the file info repository also returns null when the file is missing.
        /// </summary>
        public DateTime? FileLastWriteTimeUtcCache { get; set; }
    }
}
