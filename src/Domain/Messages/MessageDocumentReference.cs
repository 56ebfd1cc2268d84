/*
 * Join row between a message and a document, keyed on both IDs.
 */
using FenvoRix.OnSite.Domain.Documents;

namespace FenvoRix.OnSite.Domain.Messages
{
    public class MessageDocumentReference
    {
        public Guid MessageID { get; set; }
        public Guid DocumentID { get; set; }
        public Document Document { get; set; }
    }
}
