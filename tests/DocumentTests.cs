/*
 * Tests how document file times are read from disk and cached in the database. WriteFile puts each
 * file under a root and gives it a fixed last-write time that has sub-millisecond ticks. Every
 * assertion expects that time cut to whole milliseconds. The tests cover the bulk update that
 * scans the document directory, the command that stores times the caller supplies, and the
 * repository. The repository reads offline files and templates from disk, and it chooses between
 * cached and on-disk times for online documents depending on when the metadata service last ran.
 */
using FenvoRix.OnSite.Application.Common.Infrastructure;
using FenvoRix.OnSite.Application.Documents.Commands.SetOnlineDocumentMetaData;
using FenvoRix.OnSite.Application.Documents.Commands.UpdateAllDocumentMetaData;
using FenvoRix.OnSite.Application.Documents.Models;
using FenvoRix.OnSite.Domain.Codes_and_Domains;
using FenvoRix.OnSite.Domain.Documents;

namespace FenvoRix.OnSite.Application.Tests
{
    public class DocumentTests : IDisposable
    {
        /// <summary>
        /// 1234567 ticks is 123.4567 ms. Cut to whole milliseconds this gives the 123 ms of
        /// s_OnDiskToTheMillisecond, the value that every read-back is expected to equal.
        /// </summary>
        private static readonly DateTime s_OnDisk = new DateTime(2026, 11, 2, 3, 4, 5, DateTimeKind.Utc).AddTicks(1234567);
        private static readonly DateTime s_OnDiskToTheMillisecond = new DateTime(2026, 11, 2, 3, 4, 5, 123, DateTimeKind.Utc);
        /// <summary>
        /// An older time, used as a cached value that a test expects either to be kept or to be
        /// replaced.
        /// </summary>
        private static readonly DateTime s_Cached = new DateTime(2026, 10, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly TestHost m_Host = new TestHost();

        public void Dispose() => m_Host.Dispose();

        /// <summary>
        /// Offline copies are kept in an "offline" subfolder of the host's document directory.
        /// </summary>
        private string OfflineDirectory => Path.Combine(m_Host.DocumentDirectory, "offline");

        // Stored paths are relative and separated by '\', as the database holds them.
        private void WriteFile(string root, string storedPath)
        {
            // Replacing '\' with the platform separator lets the same stored path create a real
            // file on any OS.
            var _FullPath = Path.Combine(root, storedPath.Replace('\\', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(_FullPath));
            File.WriteAllText(_FullPath, storedPath);
            // The time is set after the text is written, because writing the text would set the
            // last-write time to now.
            File.SetLastWriteTimeUtc(_FullPath, s_OnDisk);
        }

        /// <summary>
        /// Each seeded document gets a DocumentType of its own.
        /// </summary>
        private Document AddDocument(string path, DateTime? cached = null) => m_Host.Seed(new Document
        {
            DocumentID = Guid.NewGuid(),
            DocumentPath = path,
            FileLastWriteTimeUtcCache = cached,
            DocumentType = new DocumentType { DocumentTypeID = Guid.NewGuid() }
        });

        /// <summary>
        /// ToDictionary throws on a duplicate path, so each use of this helper also checks that
        /// each path appears only once.
        /// </summary>
        private static Dictionary<string, DateTime?> ByPath(IEnumerable<DocumentFileData> data) => data.ToDictionary(x => x.FilePath, x => x.LastWriteTimeUtc);

        [Fact]
        public async Task UpdateAllDocumentMetaData_CachesTheTimesOfTheFilesFoundAndClearsTheOthers()
        {
            // This stored path starts with '\'. The file written below has no leading separator,
            // yet this document is still matched.
            var _Found = AddDocument(@"\Jobs\J1\plan.pdf");
            var _Missing = AddDocument(@"Jobs\J1\gone.pdf", s_Cached);
            AddDocument(@"Jobs\J2\photo.jpg");
            m_Host.Seed(new DocumentHistoricFile { DocumentHistoricFileID = Guid.NewGuid(), OnSitePath = @"Jobs\J1\old\plan_v1.pdf" });

            // The first run happens before any file exists. It reports 0 processed, and the
            // changed count holds the handler's no-documents-loaded status constant rather than a
            // count.
            var _NothingFound = await m_Host.Send(new UpdateAllDocumentMetaDataCommand());
            WriteFile(m_Host.DocumentDirectory, @"Jobs\J1\plan.pdf");
            WriteFile(m_Host.DocumentDirectory, @"Jobs\J1\old\plan_v1.pdf");
            var _Result = await m_Host.Send(new UpdateAllDocumentMetaDataCommand());

            Assert.Equal((0, UpdateAllDocumentMetaDataHandler.DOCUMENT_STATUS_NO_DOCUMENTS_LOADED), (_NothingFound.ProcessedDocumentCount, _NothingFound.ChangedDocumentCount));
            // Two files were written and 2 are processed. Three rows changed: plan.pdf and the
            // historic plan_v1.pdf each gain a time, and gone.pdf loses its cached time. photo.jpg
            // was never cached and is not found, so it stays unchanged.
            Assert.Equal(2, _Result.ProcessedDocumentCount);
            Assert.Equal(3, _Result.ChangedDocumentCount);
            // J2's directory was never created, and it is the only directory reported as
            // unaffected.
            Assert.Equal(new[] { Path.Combine(m_Host.DocumentDirectory, "Jobs", "J2") }, _Result.UnaffectedDirectories);
            var _Db = m_Host.Db();
            Assert.Equal(s_OnDiskToTheMillisecond, _Db.Documents.Single(x => x.DocumentID == _Found.DocumentID).FileLastWriteTimeUtcCache);
            Assert.Null(_Db.Documents.Single(x => x.DocumentID == _Missing.DocumentID).FileLastWriteTimeUtcCache);
            Assert.Equal(s_OnDiskToTheMillisecond, _Db.DocumentHistoricFiles.Single().FileLastWriteTimeUtcCache);
        }

        [Fact]
        public async Task SetOnlineDocumentMetaData_CachesTheTimesGivenForThosePaths()
        {
            var _Given = AddDocument(@"Jobs\J1\plan.pdf");
            var _Other = AddDocument(@"Jobs\J1\photo.jpg", s_Cached);
            var _Command = new SetOnlineDocumentMetaDataCommand();
            // Only plan.pdf is given. photo.jpg keeps its older cached time, so documents that are
            // not in the command are left untouched.
            _Command.Documents.Add((@"Jobs\J1\plan.pdf", s_OnDiskToTheMillisecond));

            await m_Host.Send(_Command);

            var _Db = m_Host.Db();
            Assert.Equal(s_OnDiskToTheMillisecond, _Db.Documents.Single(x => x.DocumentID == _Given.DocumentID).FileLastWriteTimeUtcCache);
            Assert.Equal(s_Cached, _Db.Documents.Single(x => x.DocumentID == _Other.DocumentID).FileLastWriteTimeUtcCache);
        }

        [Fact]
        public void DocumentFileDataRepository_ReadsOfflineFilesAndTemplatesFromDisk()
        {
            // One template path has a leading '\' and the other does not. Both come back without
            // it in the results below.
            m_Host.Seed(new DocumentTemplate { DocumentTemplateID = Guid.NewGuid(), Path = @"\Templates\report.docx" },
                new DocumentTemplate { DocumentTemplateID = Guid.NewGuid(), Path = @"Templates\letter.docx" });
            WriteFile(OfflineDirectory, @"Jobs\J1\plan.pdf");
            WriteFile(OfflineDirectory, @"Templates\report.docx");
            WriteFile(m_Host.DocumentDirectory, @"Templates\letter.docx");
            var _Repository = m_Host.Get<IDocumentFileDataRepository>();

            // A requested path that has no file comes back with a null time instead of being left
            // out.
            var _Offline = ByPath(_Repository.GetOfflineDocumentFileData(new[] { @"Jobs\J1\plan.pdf", @"Jobs\J1\gone.pdf" }));
            var _OfflineTemplates = ByPath(_Repository.GetOfflineTemplateFileData());
            // Each template exists in only one of the two directories, so each lookup returns one
            // time and one null.
            var _OnlineTemplates = ByPath(_Repository.GetOnlineTemplateFileData());

            Assert.Equal(new Dictionary<string, DateTime?> { [@"Jobs\J1\plan.pdf"] = s_OnDiskToTheMillisecond, [@"Jobs\J1\gone.pdf"] = null }, _Offline);
            Assert.Equal(new Dictionary<string, DateTime?> { [@"Templates\report.docx"] = s_OnDiskToTheMillisecond, [@"Templates\letter.docx"] = null }, _OfflineTemplates);
            Assert.Equal(new Dictionary<string, DateTime?> { [@"Templates\report.docx"] = null, [@"Templates\letter.docx"] = s_OnDiskToTheMillisecond }, _OnlineTemplates);
        }

        [Theory]
        [InlineData(-1, true)]
        [InlineData(-25, false)]
        public void DocumentFileDataRepository_UsesTheCachedOnlineTimesOnlyWhenTheMetadataServiceRanWithinADay(int serviceRanHoursAgo, bool cached)
        {
            // Date1 is set to the theory's offset from now. At -1 hour the cached times win; at
            // -25 hours the times are read from disk.
            m_Host.Seed(new Code { CodeID = Guid.NewGuid(), DomainNumber = 30, CodeNumber = 3, Date1 = DateTime.UtcNow.AddHours(serviceRanHoursAgo) });
            var _WithCache = AddDocument(@"Jobs\J1\plan.pdf", s_Cached);
            var _WithoutCache = AddDocument(@"Jobs\J1\photo.jpg");
            // This third cached document is not requested, and it does not appear in the results.
            AddDocument(@"Jobs\J1\other.pdf", s_Cached);
            m_Host.Seed(new DocumentHistoricFile { DocumentHistoricFileID = Guid.NewGuid(), OnSitePath = @"Jobs\J1\plan_v1.pdf", FileLastWriteTimeUtcCache = s_Cached },
                new DocumentHistoricFile { DocumentHistoricFileID = Guid.NewGuid(), OnSitePath = @"Jobs\J1\plan_v2.pdf" });
            foreach (var _Path in new[] { @"Jobs\J1\plan.pdf", @"Jobs\J1\photo.jpg", @"Jobs\J1\plan_v1.pdf", @"Jobs\J1\plan_v2.pdf" })
                WriteFile(m_Host.DocumentDirectory, _Path);
            var _Repository = m_Host.Get<IDocumentFileDataRepository>();

            // Only the documents whose IDs are passed are returned. photo.jpg has no cached time,
            // so its time is read from disk in both cases.
            var _Documents = ByPath(_Repository.GetOnlineDocumentFileData(new[] { _WithCache.DocumentID, _WithoutCache.DocumentID }));
            var _Historic = ByPath(_Repository.GetOnlineHistoricDocumentFileData());

            var _CachedOrOnDisk = cached ? s_Cached : s_OnDiskToTheMillisecond;
            Assert.Equal(new Dictionary<string, DateTime?> { [@"Jobs\J1\plan.pdf"] = _CachedOrOnDisk, [@"Jobs\J1\photo.jpg"] = s_OnDiskToTheMillisecond }, _Documents);
            // Historic files follow the same rule: plan_v1 switches between cached and on-disk,
            // and plan_v2, which has no cached time, is always read from disk.
            Assert.Equal(new Dictionary<string, DateTime?> { [@"Jobs\J1\plan_v1.pdf"] = _CachedOrOnDisk, [@"Jobs\J1\plan_v2.pdf"] = s_OnDiskToTheMillisecond }, _Historic);
        }
    }
}
