/*
 * Gives the ID and full name of the user behind the current operation.
 */
using System;

namespace FenvoRix.OnSite.Application.Common.Interfaces
{
    public interface ICurrentUser
    {
        Guid CurrentUserId { get; }
        string CurrentUserFullName { get; }
    }
}
