/*
 * Builds lists of DocumentFileData that pair a relative document path with its UTC last-write
 * time, or null when no time is found, for offline documents, templates, current documents and
 * historic files. Offline and template lookups always scan the disk: each distinct parent folder
 * of the wanted paths is listed once, and files are matched back to wanted paths by stripping the
 * root folder. Any wanted path that matches nothing gets a null entry. Online document and
 * historic lookups use the largest cached write time stored per path in the database, but only
 * while CanUseCachedData says the stored run time is under a day old. Otherwise the Bulk methods
 * take over and fall back to folder scans.
 */
using FenvoRix.OnSite.Application.Common.Infrastructure;
using FenvoRix.OnSite.Application.Common.Interfaces;
using FenvoRix.OnSite.Application.Documents.Models;
using FenvoRix.OnSite.Domain;
using FenvoRix.OnSite.Domain.Documents;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FenvoRix.OnSite.Application.Common.Models
{
    /// <summary>
    /// Holds the run time read by CanUseCachedData once it is non-null, so one instance keeps using
    /// that value for as long as it lives.
    /// </summary>
    public class DocumentFileDataRepository : IDocumentFileDataRepository
    {
        private readonly IOnSiteCompanionOnlineDBContext m_OnlineContext;

        /// <summary>
        /// Prepend adds the offline or online root to a relative path and Strip removes it again;
        /// matching below works only if Strip gives back exactly the form used for the wanted
        /// paths.
        /// </summary>
        private readonly IDocumentFullFilePathGenerator m_FilePathGenerator;

        private readonly IDateTime m_DateTime;

        /// <summary>
        /// Used for per-file write-time lookups when a cached time is missing in the non-bulk
        /// online methods.
        /// </summary>
        private readonly IFileInfoRepository m_FileInfoRepository;

        /// <summary>
        /// Null until CanUseCachedData first reads the value from the Codes table.
        /// </summary>
        private DateTime? m_ServiceLastRunTime;

        /// <summary>
        /// All four dependencies are required; a null argument throws ArgumentNullException.
        /// </summary>
        public DocumentFileDataRepository(IOnSiteCompanionOnlineDBContext onlineContext, IDocumentFullFilePathGenerator documentFullFilePathGenerator,
            IDateTime dateTime, IFileInfoRepository fileInfoRepository)
        {
            m_OnlineContext = onlineContext ?? throw new ArgumentNullException(nameof(onlineContext));
            m_FilePathGenerator = documentFullFilePathGenerator ?? throw new ArgumentNullException(nameof(documentFullFilePathGenerator));
            m_DateTime = dateTime ?? throw new ArgumentNullException(nameof(dateTime));
            m_FileInfoRepository = fileInfoRepository ?? throw new ArgumentNullException(nameof(fileInfoRepository));
        }

        /// <summary>
        /// Returns one entry per distinct wanted path, holding the file's write time or null.
        /// forOfflineFiles is enumerated several times, so it should be a stable collection.
        /// </summary>
        public IEnumerable<DocumentFileData> GetOfflineDocumentFileData(IEnumerable<string> forOfflineFiles)
        {
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();

            List<FileInfo> fileInfoList = new List<FileInfo>();
            // Many paths share a folder, so Distinct lists each folder only once, and missing
            // folders are skipped instead of throwing.
            foreach(string directory in forOfflineFiles.Select(dir => Path.GetDirectoryName(m_FilePathGenerator.PrependOfflineDocumentDirectoryFilePath(dir))).Distinct())
            {
                if (Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    var fileInfoArray = directoryInfo.GetFiles();
                    fileInfoList.AddRange(fileInfoArray);
                }
            }
            // Keeps only files whose stripped path equals a wanted path under plain string
            // equality. Example: for wanted a\b.docx and a\c.docx with only b.docx on disk, this
            // adds (a\b.docx, its time).
            documentFileDataList.AddRange(fileInfoList.Where(fi => forOfflineFiles.Contains(m_FilePathGenerator.StripOfflinePathFromDirectory(fi.FullName))).Select(fi => new DocumentFileData(m_FilePathGenerator.StripOfflinePathFromDirectory(fi.FullName), fi.LastWriteTimeUtc)));

            var pathsWithFileData = new HashSet<string>(documentFileDataList.Select(dfd => dfd.FilePath));
            // Except is set-based, so duplicate wanted paths give one null entry; in the example
            // above a\c.docx gets (a\c.docx, null).
            documentFileDataList.AddRange(forOfflineFiles.Except(pathsWithFileData).Select(docPath => new DocumentFileData(docPath, null)));
            return documentFileDataList;
        }

        /// <summary>
        /// Same scan as GetOfflineTemplateFileData's offline sibling, but the wanted paths are the
        /// Path of every DocumentTemplates row.
        /// </summary>
        public IEnumerable<DocumentFileData> GetOfflineTemplateFileData()
        {
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            // Leading backslashes are trimmed so template paths match the form Strip returns;
            // ToList makes the query run once for the Contains and Except calls below.
            var DocumentsWithoutMetaDataCacheValue = m_OnlineContext
                .DocumentTemplates.Select(dt => dt.Path.TrimStart(new char[] { '\\' }))
                .ToList();
            List<FileInfo> fileInfoList = new List<FileInfo>();
            foreach(string directory in DocumentsWithoutMetaDataCacheValue.Select(dir => Path.GetDirectoryName(m_FilePathGenerator.PrependOfflineDocumentDirectoryFilePath(dir))).Distinct())
            {
                if (Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    var fileInfoArray = directoryInfo.GetFiles();
                    fileInfoList.AddRange(fileInfoArray);
                }
            }
            documentFileDataList.AddRange(fileInfoList.Where(fi => DocumentsWithoutMetaDataCacheValue.Contains(m_FilePathGenerator.StripOfflinePathFromDirectory(fi.FullName))).Select(fi => new DocumentFileData(m_FilePathGenerator.StripOfflinePathFromDirectory(fi.FullName), fi.LastWriteTimeUtc)));

            var pathsWithFileData = new HashSet<string>(documentFileDataList.Select(dfd => dfd.FilePath));
            documentFileDataList.AddRange(DocumentsWithoutMetaDataCacheValue.Except(pathsWithFileData).Select(docPath => new DocumentFileData(docPath, null)));
            return documentFileDataList;
        }

        /// <summary>
        /// Uses cached database times when CanUseCachedData allows it; otherwise hands off to
        /// BulkGetOnlineDocumentFileData.
        /// </summary>
        public IEnumerable<DocumentFileData> GetOnlineDocumentFileData(IEnumerable<Guid> forDocuments)
        {
            if (!CanUseCachedData())
            {
                return BulkGetOnlineDocumentFileData(forDocuments);
            }

            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            var _DocumentIdSet = new HashSet<Guid>(forDocuments);
            
            // The whole Documents set is loaded before filtering by ID. Max over nullable cached
            // times ignores nulls, so a path is null only when every row for it lacks a time; rows
            // at 09:00 and null give 09:00.
            List<(string DocumentPath, DateTime? MaxLastWriteTime)> fileInfoOnlineCache = m_OnlineContext
                .Documents.ToList()
                .Where(d => _DocumentIdSet.Contains(d.DocumentID))
                .GroupBy(d => d.DocumentPath)
                .Select(x => (x.Key, x.Max(d => d.FileLastWriteTimeUtcCache)))
                .ToList(); 

            foreach ((string DocumentPath, DateTime? MaxLastWriteTime) in fileInfoOnlineCache)
            {
                // The check runs again for each entry because the clock is read on every call, so
                // crossing the one-day limit mid-loop sends the remaining entries to a file
                // lookup.
                DateTime? maxFileLastWriteTimeUtc = CanUseCachedData() ? MaxLastWriteTime : null;
                if (maxFileLastWriteTimeUtc == null)
                {
                    // Here the path keeps any leading backslash, unlike the trimmed paths in the
                    // Bulk methods.
                    string docPath = m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(DocumentPath);
                    maxFileLastWriteTimeUtc = m_FileInfoRepository.GetFileLastWriteTimeUtc(docPath);
                }
                    
                documentFileDataList.Add(new DocumentFileData(DocumentPath, maxFileLastWriteTimeUtc));
            }
            return documentFileDataList;
        }

        /// <summary>
        /// Same flow as GetOnlineDocumentFileData, over all DocumentHistoricFiles rows keyed by
        /// OnSitePath and with no ID filter.
        /// </summary>
        public IEnumerable<DocumentFileData> GetOnlineHistoricDocumentFileData()
        {
            if (!CanUseCachedData())
            {
                return BulkGetOnlineHistoricDocumentFileData();
            }
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            IEnumerable<(string OnSitePath, DateTime? MaxLastWriteTime)> fileInfoCache = m_OnlineContext.
                DocumentHistoricFiles.GroupBy(x => x.OnSitePath)
                .Select(x => ValueTuple.Create(x.Key, x.Max(z => z.FileLastWriteTimeUtcCache)))
                .ToList();
            foreach ((string OnSitePath, DateTime? MaxLastWriteTime) in fileInfoCache)
            {
                DateTime? maxFileLastWriteTimeUtc = CanUseCachedData() ? MaxLastWriteTime : null;
                if (maxFileLastWriteTimeUtc == null)
                {
                    string docPath = m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(OnSitePath);
                    maxFileLastWriteTimeUtc = m_FileInfoRepository.GetFileLastWriteTimeUtc(docPath);
                }
                    
                documentFileDataList.Add(new DocumentFileData(OnSitePath, maxFileLastWriteTimeUtc));
            }
            return documentFileDataList;
        }

        /// <summary>
        /// Always scans the online folders for every template and never reads cached times.
        /// </summary>
        public IEnumerable<DocumentFileData> GetOnlineTemplateFileData()
        {
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            var DocumentsWithoutMetaDataCacheValue = m_OnlineContext
                .DocumentTemplates.Select(dt => dt.Path.TrimStart(new char[] { '\\' }))
                .ToList();
            List<FileInfo> fileInfoList = new List<FileInfo>();
            foreach(string directory in DocumentsWithoutMetaDataCacheValue.Select(dir => Path.GetDirectoryName(m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(dir))).Distinct())
            {
                if (Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    var fileInfoArray = directoryInfo.GetFiles();
                    fileInfoList.AddRange(fileInfoArray);
                }
            }
            // Both the Contains filter and the stored path use StripOnlinePathFromDirectory, which
            // must match the trimmed template paths for a file to count as found.
            documentFileDataList.AddRange(fileInfoList.Where(fi => DocumentsWithoutMetaDataCacheValue.Contains(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName))).Select(fi => new DocumentFileData(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName), fi.LastWriteTimeUtc)));

            var pathsWithFileData = new HashSet<string>(documentFileDataList.Select(dfd => dfd.FilePath));
            documentFileDataList.AddRange(DocumentsWithoutMetaDataCacheValue.Except(pathsWithFileData).Select(docPath => new DocumentFileData(docPath, null)));
            return documentFileDataList;

        }

        /// <summary>
        /// Takes cached times where the check still passes and finds the rest by folder scans
        /// instead of per-file lookups.
        /// </summary>
        private IEnumerable<DocumentFileData> BulkGetOnlineDocumentFileData(IEnumerable<Guid> forDocuments)
        {
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            var _DocumentIdSet = new HashSet<Guid>(forDocuments);
           
            List<(string DocumentPath, DateTime? MaxLastWriteTime)> fileInfoOnlineCache = m_OnlineContext
                .Documents.ToList()
                .Where(x => _DocumentIdSet.Contains(x.DocumentID))
                .GroupBy(x => x.DocumentPath)
                .Select(x => (x.Key, x.Max(z => z.FileLastWriteTimeUtcCache)))
                .ToList(); 
                
            // Paths that still need a disk lookup, stored without leading backslashes so they
            // compare equal to Strip output.
            List<string> documentsWithoutMetaDataCache = new List<string>();
            
            foreach ((string DocumentPath, DateTime? MaxLastWriteTime) in fileInfoOnlineCache)
            {
                DateTime? maxFileLastWriteTimeUtc = CanUseCachedData() ? MaxLastWriteTime : null;
                // Cached entries keep the path as stored, while these are trimmed, so the two
                // kinds can differ in form in the result.
                if (maxFileLastWriteTimeUtc == null)
                    documentsWithoutMetaDataCache.Add(DocumentPath.TrimStart(new char[] { '\\' }));
                else
                    documentFileDataList.Add(new DocumentFileData(DocumentPath, maxFileLastWriteTimeUtc));
            }

            // When the check passes, paths whose file does not exist get a null entry at once and
            // drop out of the scan, so their folders are not listed.
            if (CanUseCachedData())
            {
                // Walks backward so RemoveAt does not shift items that have not yet been visited.
                for (int i = documentsWithoutMetaDataCache.Count - 1; i >= 0; i--)
                {
                    if (!File.Exists(m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(documentsWithoutMetaDataCache[i])))
                    {
                        documentFileDataList.Add(new DocumentFileData(documentsWithoutMetaDataCache[i], null));
                        documentsWithoutMetaDataCache.RemoveAt(i);
                    }
                }
            }
            List<FileInfo> fileInfoList = new List<FileInfo>();
            // Only folders of paths still lacking a time are listed, each one once.
            foreach (string directory in documentsWithoutMetaDataCache
                .Select(dir => Path.GetDirectoryName(m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(dir))).Distinct())
            {
                if (Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    var fileInfoArray = directoryInfo.GetFiles();
                    fileInfoList.AddRange(fileInfoArray);
                }
            }
            documentFileDataList.AddRange(fileInfoList.Where(fi => documentsWithoutMetaDataCache.Contains(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName)))
                .Select(fi => new DocumentFileData(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName), fi.LastWriteTimeUtc)));

            // The set holds cached, already-nulled and scanned paths, so Except adds a null entry
            // only for paths found nowhere.
            var pathsWithFileData = new HashSet<string>(documentFileDataList.Select(dfd => dfd.FilePath));
            documentFileDataList.AddRange(documentsWithoutMetaDataCache.Except(pathsWithFileData).Select(docPath => new DocumentFileData(docPath, null)));
            return documentFileDataList;
        }

        /// <summary>
        /// Historic-file counterpart of BulkGetOnlineDocumentFileData, covering every OnSitePath
        /// with no ID filter.
        /// </summary>
        private IEnumerable<DocumentFileData> BulkGetOnlineHistoricDocumentFileData()
        {
            List<DocumentFileData> documentFileDataList = new List<DocumentFileData>();
            List<string> documentsWithoutMetaDataCache = new List<string>();

            IEnumerable<(string OnSitePath, DateTime? MaxLastWriteTime)> fileInfoOnlineCache = m_OnlineContext.
                DocumentHistoricFiles.GroupBy(x => x.OnSitePath)
                .Select(x => ValueTuple.Create(x.Key, x.Max(z => z.FileLastWriteTimeUtcCache)))
                .ToList();
            foreach ((string OnSitePath, DateTime? MaxLastWriteTime) in fileInfoOnlineCache)
            {
                DateTime? maxFileLastWriteTimeUtc = CanUseCachedData() ? MaxLastWriteTime : null;
                if (maxFileLastWriteTimeUtc == null)
                    documentsWithoutMetaDataCache.Add(OnSitePath.TrimStart(new char[] { '\\' }));
                else
                    documentFileDataList.Add(new DocumentFileData(OnSitePath, maxFileLastWriteTimeUtc));
            }

            if (CanUseCachedData())
            {
                for (int i = documentsWithoutMetaDataCache.Count - 1; i >= 0; i--)
                {
                    if (!File.Exists(m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(documentsWithoutMetaDataCache[i])))
                    {
                        documentFileDataList.Add(new DocumentFileData(documentsWithoutMetaDataCache[i], null));
                        documentsWithoutMetaDataCache.RemoveAt(i);
                    }
                }
            }
            List<FileInfo> fileInfoList = new List<FileInfo>();
            foreach (string directory in documentsWithoutMetaDataCache
                .Select(dir => Path.GetDirectoryName(m_FilePathGenerator.PrependOnlineDocumentDirectoryFilePath(dir))).Distinct())
            {
                if (Directory.Exists(directory))
                {
                    DirectoryInfo directoryInfo = new DirectoryInfo(directory);
                    var fileInfoArray = directoryInfo.GetFiles();
                    fileInfoList.AddRange(fileInfoArray);
                }
            }
            documentFileDataList.AddRange(fileInfoList.Where(fi => documentsWithoutMetaDataCache.Contains(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName)))
                .Select(fi => new DocumentFileData(m_FilePathGenerator.StripOnlinePathFromDirectory(fi.FullName), fi.LastWriteTimeUtc)));

            var pathsWithFileData = new HashSet<string>(documentFileDataList.Select(dfd => dfd.FilePath));
            documentFileDataList.AddRange(documentsWithoutMetaDataCache.Except(pathsWithFileData).Select(docPath => new DocumentFileData(docPath, null)));
            return documentFileDataList;

        }


        /// <summary>
        /// True when the stored time plus one day is later than now in UTC. Example: stored 10:00
        /// yesterday gives true at 09:00 today and false at 11:00. The value comes from Date1 of
        /// the first code with domain number 30 and code number 3. ??= queries again only while the
        /// field is still null.
        /// </summary>
        private bool CanUseCachedData() => (m_ServiceLastRunTime ??= m_OnlineContext.Codes.Where(c => c.DomainNumber == 30)
                        .Where(c => c.CodeNumber == 3)
                        .Select(x => x.Date1).FirstOrDefault()) + TimeSpan.FromDays(1) > m_DateTime.NowUtc;
    }
}
