/*
 * Lists the states a response can take: pending, approved or rejected.
 */
namespace FenvoRix.OnSite.Application.Common.Enumerations
{
    public enum ResponseStateEnum
    {
        Pending,
        Approved,
        Rejected
    }
}
