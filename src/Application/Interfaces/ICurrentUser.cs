/*
 * Exposes the signed-in user's ID and full name to application code.
 */
using System;

namespace FenvoRix.OnSite.Application.Interfaces
{
    public interface ICurrentUser
    {
        string CurrentUserFullName { get; }
        Guid CurrentUserId { get; }
    }
}
