/*
 * Converts between the relative, backslash-separated document paths kept in records and full paths
 * under the configured directories. The prepend methods build full paths for the active, online
 * and offline directories. The strip methods turn full paths back into stored form for the offline
 * and online directories.
 */
namespace FenvoRix.OnSite.Infrastructure
{
    public class DocumentFullFilePathGenerator : IDocumentFullFilePathGenerator
    {
        private readonly OnSiteCompanionSettings m_Settings;

        /// <summary>
        /// Null settings throw here, so a missing registration fails when the service is created.
        /// </summary>
        public DocumentFullFilePathGenerator(OnSiteCompanionSettings settings) => m_Settings = settings ?? throw new ArgumentNullException(nameof(settings));

        /// <summary>
        /// With directory "/docs" on Linux, "\a\b.pdf" gives "/docs/a/b.pdf". A leading '/' or '\'
        /// is trimmed because Path.Combine would drop the directory if the second part were rooted.
        /// </summary>
        public string PrependActiveDocumentDirectoryFilePath(string documentPath) => Prepend(m_Settings.ActiveDocumentDirectory, documentPath);
        public string PrependOnlineDocumentDirectoryFilePath(string documentPath) => Prepend(m_Settings.OnlineDocumentDirectory, documentPath);
        public string PrependOfflineDocumentDirectoryFilePath(string documentPath) => Prepend(m_Settings.OfflineDocumentDirectory, documentPath);
        public string StripOfflinePathFromDirectory(string documentFullPath) => Strip(m_Settings.OfflineDocumentDirectory, documentFullPath);
        public string StripOnlinePathFromDirectory(string documentFullPath) => Strip(m_Settings.OnlineDocumentDirectory, documentFullPath);

        // Stored paths are relative and separated by '\'; on disk they take this machine's separator.
        private static string Prepend(string root, string documentPath) =>
            Path.Combine(root, documentPath.TrimStart('\\', '/').Replace('\\', Path.DirectorySeparatorChar));

        /// <summary>
        /// Under root "/docs", "/docs/a/b.pdf" gives "a\b.pdf"; a path outside root comes back with
        /// ".." parts.
        /// </summary>
        private static string Strip(string root, string documentFullPath) =>
            Path.GetRelativePath(root, documentFullPath).Replace(Path.DirectorySeparatorChar, '\\');
    }
}
