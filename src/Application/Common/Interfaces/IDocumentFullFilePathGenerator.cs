/*
 * Turns relative document paths into full paths under the active, online or offline directory, and
 * strips the offline or online directory from full paths.
 */
namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IDocumentFullFilePathGenerator
    {
        string PrependActiveDocumentDirectoryFilePath(string documentPath);
        string PrependOnlineDocumentDirectoryFilePath(string documentPath);
        string PrependOfflineDocumentDirectoryFilePath(string documentPath);
        string StripOfflinePathFromDirectory(string documentFullPath);
        string StripOnlinePathFromDirectory(string documentFullPath);
    }
}
