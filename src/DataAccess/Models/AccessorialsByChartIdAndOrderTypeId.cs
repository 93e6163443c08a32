/*
 * Indexes accessorials first by rate chart id and then by order type id, each leaf being a list of
 * accessorials that also carry a driver capability. AddAccessorial fills the index and creates any
 * missing level on demand, so callers do not need to pre-create the inner dictionaries or lists.
 */
using LordeVan.MiddleTier.Enums;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AccessorialsByChartIdAndOrderTypeId : SyradexBase
    {
        public IDictionary<int, AccessorialsByOrderTypeId> accessorialsByRateChartId { get; set; }

        public AccessorialsByChartIdAndOrderTypeId()
        {
            this.accessorialsByRateChartId = new Dictionary<int, AccessorialsByOrderTypeId>();
        }

        /// <summary>
        /// Example: on an empty index, AddAccessorial(3, 7, a) creates both levels and stores [a]
        /// under [3][7]; a later AddAccessorial(3, 7, b) finds that list and yields [a, b]. No
        /// duplicate check is made, so adding a twice lists it twice.
        /// </summary>
        public void AddAccessorial(int chartId, int orderTypeId, AccessorialWithDriverCapability accessorial)
        {
            AccessorialsByOrderTypeId accessorialsByOrderType = (accessorialsByRateChartId.ContainsKey(chartId))
                ? accessorialsByRateChartId[chartId]
                : new AccessorialsByOrderTypeId();

            AccessorialWithDriverCapabilities accessorialsWithCapability = (accessorialsByOrderType.accessorialsByOrderTypeId.ContainsKey(orderTypeId))
                ? accessorialsByOrderType.accessorialsByOrderTypeId[orderTypeId]
                : new AccessorialWithDriverCapabilities();

            accessorialsWithCapability.Add(accessorial);
            // These write-backs only matter when a level was just created; for existing entries
            // they reassign the same reference.
            accessorialsByOrderType.accessorialsByOrderTypeId[orderTypeId] = accessorialsWithCapability;
            this.accessorialsByRateChartId[chartId] = accessorialsByOrderType;
        }
    }

    public class AccessorialsByOrderTypeId : SyradexBase
    {
        public IDictionary<int, AccessorialWithDriverCapabilities> accessorialsByOrderTypeId { get; set; }

        public AccessorialsByOrderTypeId()
        {
            this.accessorialsByOrderTypeId = new Dictionary<int, AccessorialWithDriverCapabilities>();
        }
    }

    public class AccessorialWithDriverCapabilities : List<AccessorialWithDriverCapability>
    {
        public AccessorialWithDriverCapabilities() { }

        public AccessorialWithDriverCapabilities(IEnumerable<AccessorialWithDriverCapability> accessorials) : base(accessorials) { }
    }

    public class AccessorialWithDriverCapability : Accessorial
    {
        public AccessorialWithDriverCapability() { }

        public DriverEnums.DRIVER_CAPABILITY capability { get; set; }
    }
}
