/*
 * Copies the last-write times carried by the command onto the stored documents whose paths match,
 * then saves once. Paths with no stored document are ignored, and stored documents not named in
 * the command keep their cached time.
 */
namespace FenvoRix.OnSite.Application.Documents.Commands.SetOnlineDocumentMetaData
{
    using System;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FenvoRix.OnSite.Domain.Documents;
    using MediatR;

    public class SetOnlineDocumentMetaDataHandler : IRequestHandler<SetOnlineDocumentMetaDataCommand>
    {
        private readonly IOnSiteCompanionOnlineDBContext m_OnSiteCompanionOnlineDBContext;

        public SetOnlineDocumentMetaDataHandler(IOnSiteCompanionOnlineDBContext onSiteCompanionOnlineDBContext)
        {
            m_OnSiteCompanionOnlineDBContext = onSiteCompanionOnlineDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionOnlineDBContext));
        }

        public async Task<Unit> Handle(SetOnlineDocumentMetaDataCommand request, CancellationToken cancellationToken)
        {
            // Keyed by path for the lookup below; ToDictionary throws if the command lists the
            // same path twice or carries a null path.
            var _DocumentDict = request.Documents.ToDictionary(x => x.DocumentPath, x => x.LastWriteTimeUtc);

            var _DocumentsToUpdate = m_OnSiteCompanionOnlineDBContext
                .Documents
                .Where(x => _DocumentDict
                .Keys.Contains(x.DocumentPath))
                .ToList();

            foreach (Document document in _DocumentsToUpdate)
            {
                // Every loaded document was selected by a key in the dictionary, so this indexer
                // always finds its time.
                document.FileLastWriteTimeUtcCache = _DocumentDict[document.DocumentPath];
            }

            await m_OnSiteCompanionOnlineDBContext.SaveChangesAsync(cancellationToken);

            return Unit.Value;
        }
    }
}
