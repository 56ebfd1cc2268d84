/*
 * Reads a file's last write time in UTC, or null when no file exists at the path.
 */
namespace FenvoRix.OnSite.Infrastructure
{
    public class FileInfoRepository : IFileInfoRepository
    {
        public DateTime? GetFileLastWriteTimeUtc(string fullFilePath) => File.Exists(fullFilePath) ? File.GetLastWriteTimeUtc(fullFilePath) : null;
    }
}
