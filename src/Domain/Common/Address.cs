/*
 * A postal address in four parts.
 */
namespace FenvoRix.OnSite.Domain.Common
{
    public class Address
    {
        public Guid AddressID { get; set; }
        public string Street { get; set; }
        public string Suburb { get; set; }
        public string State { get; set; }
        public string PostCode { get; set; }

        /// <summary>
        /// Blank or whitespace parts are skipped: "A", null, "B", "C" gives "A, B, C", and if every
        /// part is blank the result is an empty string.
        /// </summary>
        public string GetSingleLineAddress() => string.Join(", ", new[] { Street, Suburb, State, PostCode }.Where(x => !string.IsNullOrWhiteSpace(x)));
    }
}
