/*
 * Supplies the current UTC time so callers need not read the clock.
 */
using System;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface IDateTime
    {
        DateTime NowUtc { get; }
    }
}
