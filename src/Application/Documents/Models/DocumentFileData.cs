/*
 * Holds a file path with leading backslashes trimmed and an optional UTC write time passed through
 * FloorMilliseconds; null inputs stay null.
 */
namespace FenvoRix.OnSite.Application.Documents.Models
{
    using System;
    using FenvoRix.OnSite.Domain.Extensions;

    public class DocumentFileData
    {
        public DocumentFileData(string filePath, DateTime? lastWriteTimeUtc)
        {
            FilePath = filePath?.TrimStart('\\');
            LastWriteTimeUtc = lastWriteTimeUtc?.FloorMilliseconds();
        }

        public string FilePath { get; }
        public DateTime? LastWriteTimeUtc { get; }
    }
}
