/*
 * Reports a file's last UTC write time, or null when none is found.
 */
using System;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IFileInfoRepository
    {
        DateTime? GetFileLastWriteTimeUtc(string fullFilePath);
    }
}
