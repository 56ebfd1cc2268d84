/*
 * Response states of a client portal defect request; Pending is the default.
 */
namespace FenvoRix.OnSite.Domain.Enumerations
{
    public enum ResponseStateEnum
    {
        Pending,
        Accepted,
        Denied,
        CLOSED
    }
}
