/*
 * Plain data holder for a described address with street, city, state and zip, all strings, with no
 * validation.
 */
namespace LorleTro.Models {
    public class Address {
        public Address() {
            ;
        }      

        public string Description { get; set; }
        public string Street { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Zip { get; set; }
    }
}
