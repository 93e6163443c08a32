// Stands in for LordeVan.Utilities.General.ConversionUtility of the maker's utility library (not published).
namespace LordeVan.Utilities.General
{
    public static class ConversionUtility
    {
        private const decimal METERS_PER_MILE = 1609.344m;

        public static decimal converMetersToMiles(decimal meters)
        {
            return meters / METERS_PER_MILE;
        }
    }
}
