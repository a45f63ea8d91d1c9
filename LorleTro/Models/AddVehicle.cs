/*
 * Data holder pairing an optional AutoID with a Primary flag; it has no logic.
 */
namespace LorleTro.Models {
    public class AddVehicle {
        public AddVehicle() {
            ;
        }

        public int? AutoID { get; set; }
        public bool Primary { get; set; }
    }
}
