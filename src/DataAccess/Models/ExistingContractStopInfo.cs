/*
 * Carries one route's existing contract stop pair (origin and destination stop ids, ZIP codes and
 * preferred times) together with a contract alert message.
 */
using LordeVan.MiddleTier.Utilities;
using System;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ExistingContractStopInfo : SyradexBase
    {
        public ExistingContractStopInfo() : base() { }

        public string routeId { get; set; }
        public int originContractStopId { get; set; }
        public string originZip { get; set; }
        public DateTime originPreferredTime { get; set; }
        public int destContractStopId { get; set; }
        public string destZip { get; set; }
        public DateTime destPreferredTime { get; set; }
        /// <summary>
        /// A plain string with no default, so it stays null until set.
        /// </summary>
        public string contractAlertMessage { get; set; }
    }
}
