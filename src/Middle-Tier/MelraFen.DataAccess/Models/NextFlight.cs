using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models {
    public class NextFlights : SyradexList<NextFlight> {
        public NextFlights() {}

        public NextFlights(System.Collections.Generic.IEnumerable<NextFlight> nextFlights) : base(nextFlights) {}
    }

    public class PaginatedNextFlights {
        public NextFlights nextFlights { get; set; }
        public int totalCount { get; set; }
    }
}
