/*
 * Carries the ids of the stops to adjust and six int amounts: minutes for the min, max and
 * preferred times, and offset days for the same three.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class TimeAdjustmentRequest
    {
        /// <summary>
        /// Has no initializer, so ids is null until set.
        /// </summary>
        public List<int> ids { get; set; }
        public int adjustMinMinutes { get; set; }
        public int adjustMaxMinutes { get; set; }
        public int adjustPreferredMinutes { get; set; }
        public int adjustMinOffsetDays { get; set; }
        public int adjustMaxOffsetDays { get; set; }
        public int adjustPreferredOffsetDays { get; set; }

        public TimeAdjustmentRequest()
        {
        }
    }
}
