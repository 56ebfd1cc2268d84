/*
 * A document type that holds only its ID.
 */
namespace FenvoRix.OnSite.Domain.Documents
{
    public class DocumentType
    {
        public Guid DocumentTypeID { get; set; }
    }
}
