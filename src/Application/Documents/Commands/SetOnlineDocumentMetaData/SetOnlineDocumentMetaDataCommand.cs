/*
 * Carries document paths paired with UTC last-write times, which the handler copies onto the
 * matching stored documents.
 */
namespace FenvoRix.OnSite.Application.Documents.Commands.SetOnlineDocumentMetaData
{
    using System;
    using System.Collections.Generic;
    using FenvoRix.OnSite.Application.Documents.Models;
    using MediatR;

    public class SetOnlineDocumentMetaDataCommand : IRequest
    {
        public List<(string DocumentPath, DateTime LastWriteTimeUtc)> Documents { get; } = new List<(string DocumentPath, DateTime LastWriteTimeUtc)>();
    }
}
