/*
 * Refreshes the cached last-write time of every document and historic document file from the file
 * system. All rows are loaded, the directories their paths resolve to are listed, and each file
 * found there is indexed by its path with the online prefix stripped. A row whose trimmed path is
 * in that index gets the file's time and removes its directory from the unaffected set, while a
 * row without a file gets null. Changes are saved only when at least one row matched, and the
 * reply gives the match count, the save result or a status code, and the directories that matched
 * nothing.
 */
namespace FenvoRix.OnSite.Application.Documents.Commands.UpdateAllDocumentMetaData
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using FenvoRix.OnSite.Application.Common.Interfaces;
    using FenvoRix.OnSite.Application.Documents.Models;
    using FenvoRix.OnSite.Domain.Documents;
    using FenvoRix.OnSite.Domain.Extensions;
    using MediatR;

    /// <summary>
    /// Updates all documents and historic document file path meta data.
    /// </summary>
    public class UpdateAllDocumentMetaDataHandler :
        IRequestHandler<UpdateAllDocumentMetaDataCommand, (int ProcessedDocumentCount, int ChangedDocumentCount, HashSet<string> UnaffectedDirectories)>
    {
        public const int DOCUMENT_STATUS_NOT_TIME_TO_RUN = -1;
        /// <summary>
        /// Returned in place of the save result when no row matched a file, since the save is then
        /// skipped.
        /// </summary>
        public const int DOCUMENT_STATUS_NO_DOCUMENTS_LOADED = -2;
        private readonly IOnSiteCompanionDBContext m_OnSiteCompanionDBContext;
        private readonly IDocumentFullFilePathGenerator m_DocumentFullFilePathGenerator;

        public UpdateAllDocumentMetaDataHandler(IOnSiteCompanionDBContext onSiteCompanionDBContext, IDocumentFullFilePathGenerator documentFullFilePathGenerator)
        {
            m_OnSiteCompanionDBContext = onSiteCompanionDBContext ?? throw new ArgumentNullException(nameof(onSiteCompanionDBContext));
            m_DocumentFullFilePathGenerator = documentFullFilePathGenerator;
        }

        /// <summary>
        /// Cycles through all documents and document historic files, and updates their file's LastWriteTimeUtc if the corresponding file exists.
        /// </summary>
        public async Task<(int ProcessedDocumentCount, int ChangedDocumentCount, HashSet<string> UnaffectedDirectories)> Handle(
            UpdateAllDocumentMetaDataCommand request,
            CancellationToken cancellationToken)
        {
            bool _AtLeastOneDocumentLoaded = false;
            int _ProcessedDocumentCount = 0;
            var _DocumentList = m_OnSiteCompanionDBContext.Documents.ToList();
            var _DocumentHistoricFileList = m_OnSiteCompanionDBContext.DocumentHistoricFiles.ToList();
            List<FileInfo> _IncludedFiles = new List<FileInfo>();

            // Starts as every directory any row resolves to; directories are removed as their rows
            // match, so whatever is left had no matching file.
            var _UnaffectedDirectories = new HashSet<string>(
                _DocumentList.Select(
                    d => Path.GetDirectoryName(
                        m_DocumentFullFilePathGenerator.PrependActiveDocumentDirectoryFilePath(d.DocumentPath)))
                .Union(_DocumentHistoricFileList.Select(
                    hd => Path.GetDirectoryName(
                        m_DocumentFullFilePathGenerator.PrependActiveDocumentDirectoryFilePath(hd.OnSitePath)))));

            // Missing directories are skipped; GetFiles lists only each directory's own files, not
            // its subfolders.
            foreach (var directoryToLoad in _UnaffectedDirectories)
            {
                if (Directory.Exists(directoryToLoad))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directoryToLoad);
                    _IncludedFiles.AddRange(directoryInfo.GetFiles());
                }
            }

            // Keys must be unique, so ToDictionary throws if two files strip to the same path.
            var _FileInfoDictionary = _IncludedFiles
                .ToDictionary(fi => m_DocumentFullFilePathGenerator.StripOnlinePathFromDirectory(fi.FullName), fi => fi);

            foreach (var document in _DocumentList)
            {
                // Leading backslashes are trimmed so the stored path can match the stripped keys,
                // e.g. \Jobs\a.pdf looks up Jobs\a.pdf.
                string _DocumentPathToMatch = document.DocumentPath.TrimStart('\\');
                if (_FileInfoDictionary.ContainsKey(_DocumentPathToMatch))
                {
                    _AtLeastOneDocumentLoaded = true;
                    // FloorMilliseconds is the same step DocumentFileData applies to its times, so
                    // cached and incoming values go through one conversion.
                    document.FileLastWriteTimeUtcCache = _FileInfoDictionary[_DocumentPathToMatch].LastWriteTimeUtc.FloorMilliseconds();
                    _UnaffectedDirectories.Remove(Path.GetDirectoryName(m_DocumentFullFilePathGenerator.PrependActiveDocumentDirectoryFilePath(document.DocumentPath)));
                    _ProcessedDocumentCount++;
                }
                else
                {
                    // A row whose file is absent loses its cached time; if no row matches at all,
                    // these nulls are never saved.
                    document.FileLastWriteTimeUtcCache = null;
                }
            }

            foreach (var documentHistoricFile in _DocumentHistoricFileList)
            {
                // Historic files follow the same rules as documents, matched on OnSitePath instead
                // of DocumentPath, and count toward the same total.
                string _DocumentHistoricFilePathToMatch = documentHistoricFile.OnSitePath.TrimStart('\\');
                if (_FileInfoDictionary.ContainsKey(_DocumentHistoricFilePathToMatch))
                {
                    _AtLeastOneDocumentLoaded = true;
                    documentHistoricFile.FileLastWriteTimeUtcCache = _FileInfoDictionary[_DocumentHistoricFilePathToMatch].LastWriteTimeUtc.FloorMilliseconds();
                    _UnaffectedDirectories.Remove(Path.GetDirectoryName(m_DocumentFullFilePathGenerator.PrependActiveDocumentDirectoryFilePath(documentHistoricFile.OnSitePath)));
                    _ProcessedDocumentCount++;
                }
                else
                {
                    documentHistoricFile.FileLastWriteTimeUtcCache = null;
                }
            }

            // The save result becomes the second tuple item, ChangedDocumentCount; with no match
            // it stays -2.
            int _DocumentStatusCode = DOCUMENT_STATUS_NO_DOCUMENTS_LOADED;
            if (_AtLeastOneDocumentLoaded)
            {
                _DocumentStatusCode = await m_OnSiteCompanionDBContext.SaveChangesAsync(cancellationToken);
            }

            return (_ProcessedDocumentCount, _DocumentStatusCode, _UnaffectedDirectories);
        }
    }
}
