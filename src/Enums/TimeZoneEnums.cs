/*
 * Lists time zone abbreviations as an enum inside a container class; with no explicit numbers UTC
 * is 0 and the rest follow in declaration order.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class TimeZoneEnums
    {
        public enum TIME_ZONES
        {
            UTC,
            EST,
            EDT,
            CST,
            CDT,
            MST,
            MDT,
            PST,
            PDT,
            AST,
            ADT,
            AKST,
            AKDT,
            HAST,
            HADT,
            NST,
            NDT
        }
    }
}
