/*
 * Data holder for a VIN with an optional AutoLeadId and DealerId; it has no logic.
 */
namespace LorleTro.Models {
    public class AddVehicleVin {
        public AddVehicleVin() {
            ;
        }

        public int? AutoLeadId { get; set; }
        public int? DealerId { get; set; }
        public string VIN { get; set; }
    }
}
