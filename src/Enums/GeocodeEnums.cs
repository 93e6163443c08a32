/*
 * Three geocode states with explicit values 0, 1 and 2.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class GeocodeEnums
    {
        public enum GEOCODE_STATUS
        {
            NOT_GEOCODED=0,
            SYSTEM_GEOCODED=1,
            USER_GEOCODED=2,
        }
    }
}
