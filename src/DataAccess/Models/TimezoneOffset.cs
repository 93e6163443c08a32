/*
 * Holds a server offset, a TimeZoneEnums abbreviation and a UTC offset as plain settable values;
 * no conversion happens here.
 */
using LordeVan.MiddleTier.Enums;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TimezoneOffset : SyradexBase
    {
        #region Constructors
        public TimezoneOffset() : base() { }
        #endregion constructors

        #region Properties
        public int serverOffset { get; set; }
        public TimeZoneEnums.TIME_ZONES timezoneAbbrev { get; set; }
        public int utcOffset { get; set; }
        #endregion Properties
    }
}
