/*
 * Stores a customer's name, phone, email and address fields and derives display values from them:
 * a joined full name, the first non-blank phone and email, and whether the postal address is
 * complete. ApplyTo copies the stored fields onto any ICustomer.
 */
using System.Linq;

namespace LorleTro.Models
{
    /// <summary>
    /// Logically encapsulates a Customer. Because Customer models are not shared between API calls, this is used as a
    /// generic layer to collapse common calculations. See BaseViewModel.
    /// </summary>
    public class CustomerBase
    {
        public int GlobalCustomerID { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string CompanyName { get; set; }
        public string EvePhone { get; set; }
        public string DayPhone { get; set; }
        public string CellPhone { get; set; }
        public string Email { get; set; }
        public string EmailAlt { get; set; }

        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string PostalCode { get; set; }

        /// <summary>
        /// Blank parts are dropped, so FirstName "Ann" with a null LastName gives "Ann". When both
        /// are blank the result is null rather than an empty string.
        /// </summary>
        public string FullName { get { return SafeConcat(FirstName, LastName); } }
        /// <summary>
        /// Priority is evening, then cell, then day phone. Whitespace-only entries are skipped, and
        /// the result is null when all three are blank.
        /// </summary>
        public string DefaultPhone { get { return Coalesce(EvePhone, CellPhone, DayPhone); } }
        public string DefaultEmail { get { return Coalesce(Email, EmailAlt); } }
        public bool HasAddress
        {
            get
            {
                // All four parts must be present; a whitespace-only value counts as missing.
                return !string.IsNullOrWhiteSpace(Address) &&
                       !string.IsNullOrWhiteSpace(City) &&
                       !string.IsNullOrWhiteSpace(State) &&
                       !string.IsNullOrWhiteSpace(PostalCode);
            }
        }

        protected static string Coalesce(params string[] strings)
        {
            // Returns the first argument that is neither null nor whitespace, or null when there
            // is none.
            return strings.FirstOrDefault(s => !string.IsNullOrWhiteSpace(s));
        }

        protected static string SafeConcat(params string[] strings)
        {
            // Parts are joined with one space but are not trimmed themselves, so "Ann " and "Lee"
            // give "Ann  Lee".
            var val = string.Join(" ", strings.Where(s => !string.IsNullOrWhiteSpace(s)));
            return string.IsNullOrWhiteSpace(val) ? null : val;
        }

        /// <summary>
        /// Copies the raw stored fields, nulls included, and not the derived ones. Passing a null
        /// customer throws NullReferenceException on the first assignment.
        /// </summary>
        public void ApplyTo(ICustomer customer)
        {
            customer.GlobalCustomerID = GlobalCustomerID;
            customer.FirstName = FirstName;
            customer.LastName = LastName;
            customer.CompanyName = CompanyName;

            customer.EvePhone = EvePhone;
            customer.DayPhone = DayPhone;
            customer.CellPhone = CellPhone;

            customer.Email = Email;
            customer.EmailAlt = EmailAlt;

            customer.Address = Address;
            customer.City = City;
            customer.State = State;
            customer.PostalCode = PostalCode;
        }
    }
}
