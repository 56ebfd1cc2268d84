/*
 * Supplies the current UTC time from the system clock.
 */
namespace FenvoRix.OnSite.Infrastructure
{
    public class MachineDateTime : IDateTime
    {
        public DateTime NowUtc => DateTime.UtcNow;
    }
}
