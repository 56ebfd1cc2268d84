/*
 * Supplies the current UTC time so callers need not read the system clock.
 */
using System;

namespace FenvoRix.OnSite.Application.Interfaces
{
    public interface IDateTime
    {
        DateTime NowUtc { get; } 
    }
}
