/*
 * Route pay styles numbered 0 to 6 and tracking levels 0 to 1, as the trailing comments show; this
 * PAY_STYLE is separate from HumanResourceEnums.PAY_STYLE.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class RouteEnums
    {
        public enum PAY_STYLE
        {
            PER_ROUTE, //0          
            PER_STOP, //1          
            PER_PIECE, //2
            PERCENT, //3          
            PER_SCHEDULE, //4
            BOOKED_AMOUNT, //5
            ADVANCED_FALLBACK //6
        }

        public enum TRACKING_LEVEL
        {
            INDIVIDUAL_STOPS, //0
            FIRST_AND_LAST_STOPS_ONLY // 1
        }
    }
}
