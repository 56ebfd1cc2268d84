/*
 * A template, known only by its ID and path.
 */
namespace FenvoRix.OnSite.Domain.Documents
{
    public class DocumentTemplate
    {
        public Guid DocumentTemplateID { get; set; }
        public string Path { get; set; }
    }
}
