/*
 * Describes one document attached to a message: its identity, version, storage path, type, who
 * attached it and when, offline availability, a note and last-access details.
 */
using System;

namespace FenvoRix.OnSite.Application.Messages.Queries.GetMessage
{
    public class MessageDocumentDto
    {
        public Guid DocumentID { get; set; }

        public string Description { get; set; }

        public int Version { get; set; }

        public string FilePath { get; set; }

        public Guid DocumentTypeID { get; set; }

        public DateTime AttachedOn { get; set; }

        public string AttachedBy { get; set; }

        /// <summary>
        /// Only CreatedOn is nullable, so an unset AttachedOn or LastAccessed reads as
        /// DateTime.MinValue rather than null.
        /// </summary>
        public DateTime? CreatedOn { get; set; }

        public bool AvailableOffline { get; set; }

        public string Note { get; set; }

        public DateTime LastAccessed { get; set; }

        public string LastAccessedBy { get; set; }
    }
}
