/*
 * Records a per-driver override of an option entry: the entry id, a replacement value, the driver
 * id and an optional permission id. The plural class is a list of them.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class MobileOptionEntryOverrides : List<MobileOptionEntryOverride>
    {
        public MobileOptionEntryOverrides() : base()
        {
        }

        public MobileOptionEntryOverrides(IEnumerable<MobileOptionEntryOverride> overrides) : base(overrides)
        {
        }
    }

    public class MobileOptionEntryOverride : SyradexBase
    {
        public MobileOptionEntryOverride()
        {
        }

        public MobileOptionEntryOverride(int overrideEntryId, string overrideVal, int driverId, int? overridePermissionId = null)
        {
            overrideEntryID = overrideEntryId;
            overrideValue = overrideVal;
            driverID = driverId;
            // The this. qualifier is required because the parameter shares the property's name;
            // without it the line would assign the parameter to itself. Omitting the argument
            // leaves the property null.
            this.overridePermissionId = overridePermissionId;
        }

        public int overrideEntryID { get; set; }
        public string overrideValue { get; set; }
        public int driverID { get; set; }
        public int? overridePermissionId { get; set; }
    }
}
