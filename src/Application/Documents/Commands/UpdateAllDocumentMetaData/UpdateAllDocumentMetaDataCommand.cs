/*
 * Requests a rescan of all document file times, answered with counts and the directories where
 * nothing matched.
 */
namespace FenvoRix.OnSite.Application.Documents.Commands.UpdateAllDocumentMetaData
{
    using MediatR;

    public class UpdateAllDocumentMetaDataCommand : IRequest<(int ProcessedDocumentCount, int ChangedDocumentCount, System.Collections.Generic.HashSet<string> UnaffectedDirectories)>
    {
    }
}
