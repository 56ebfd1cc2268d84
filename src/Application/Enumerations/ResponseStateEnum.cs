/*
 * Defines three states, valued 0, 1, 2 in declaration order.
 */
using FenvoRix.OnSite.Domain.Common;

namespace FenvoRix.OnSite.Application.Enumerations
{
    public enum ResponseStateEnum
    {
        /// <summary>
        /// Pending is 0, so an unassigned field reads as Pending.
        /// </summary>
        Pending,
        Approved,
        Rejected
    }
}
