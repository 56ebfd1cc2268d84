/*
 * Supplies document file data from offline and online sources. Offline documents are picked by
 * strings, online documents by Guid IDs, and the historic and template sets take no filter.
 */
using FenvoRix.OnSite.Application.Documents.Models;
using System;
using System.Collections.Generic;

namespace FenvoRix.OnSite.Application.Common.Infrastructure
{
    public interface IDocumentFileDataRepository
    {
        IEnumerable<DocumentFileData> GetOfflineDocumentFileData(IEnumerable<string> forOfflineFiles);
        IEnumerable<DocumentFileData> GetOfflineTemplateFileData();
        IEnumerable<DocumentFileData> GetOnlineDocumentFileData(IEnumerable<Guid> forDocuments);
        IEnumerable<DocumentFileData> GetOnlineHistoricDocumentFileData();
        IEnumerable<DocumentFileData> GetOnlineTemplateFileData();
    }
}
