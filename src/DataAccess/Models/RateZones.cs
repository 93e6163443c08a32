/*
 * Keeps twelve rate zone names and twelve minimum amounts in two fixed-size lists. The same slots
 * are exposed both as whole lists and as numbered properties, so rateZone3 and zoneNames[2] are a
 * single value. The file also defines a record linking surcharge ids to item ids, and a schedule
 * surcharge record with a rate, percent flag and optional plus, minimum and maximum.
 */
using System;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class RateZones : SyradexBase
    {
        /// <summary>
        /// Both lists are sized to twelve slots by the constructor and are meant to keep that size.
        /// </summary>
        private List<String> names;
        private List<Decimal> minimums;

        /// <summary>
        /// The lists are pre-filled because the List indexer setter cannot grow a list. Without the
        /// twelve placeholders, setting rateZone1 would throw ArgumentOutOfRangeException.
        /// </summary>
        public RateZones()
        {
            names = new List<String>()
            {
                String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty,
                String.Empty, String.Empty, String.Empty, String.Empty, String.Empty, String.Empty
            };

            minimums = new List<Decimal>()
            {
                Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero,
                Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero, Decimal.Zero,
            };
        }

        /// <summary>
        /// Returns the live list, not a copy. Removing an entry shifts the slots; after RemoveAt(0)
        /// only 11 remain, so rateZone12 reading names[11] throws.
        /// </summary>
        public List<String> zoneNames
        {
            get
            {
                return (names);
            }
        }

        /// <summary>
        /// Same as zoneNames: the live minimums list, where changes show through the zoneMin
        /// properties.
        /// </summary>
        public List<Decimal> zoneMinimums
        {
            get
            {
                return (minimums);
            }
        }

        #region Zone Names
        /// <summary>
        /// Zone numbers are 1-based and map to index n-1, so rateZone1 uses names[0] and zoneMin12
        /// uses minimums[11].
        /// </summary>
        public String rateZone1 { get { return (names[0]); } set { names[0] = value; } }
        public Decimal zoneMin1 { get { return (minimums[0]); } set { minimums[0] = value; } }
        public String rateZone2 { get { return (names[1]); } set { names[1] = value; } }
        public Decimal zoneMin2 { get { return (minimums[1]); } set { minimums[1] = value; } }
        public String rateZone3 { get { return (names[2]); } set { names[2] = value; } }
        public Decimal zoneMin3 { get { return (minimums[2]); } set { minimums[2] = value; } }
        public String rateZone4 { get { return (names[3]); } set { names[3] = value; } }
        public Decimal zoneMin4 { get { return (minimums[3]); } set { minimums[3] = value; } }
        public String rateZone5 { get { return (names[4]); } set { names[4] = value; } }
        public Decimal zoneMin5 { get { return (minimums[4]); } set { minimums[4] = value; } }
        public String rateZone6 { get { return (names[5]); } set { names[5] = value; } }
        public Decimal zoneMin6 { get { return (minimums[5]); } set { minimums[5] = value; } }
        public String rateZone7 { get { return (names[6]); } set { names[6] = value; } }
        public Decimal zoneMin7 { get { return (minimums[6]); } set { minimums[6] = value; } }
        public String rateZone8 { get { return (names[7]); } set { names[7] = value; } }
        public Decimal zoneMin8 { get { return (minimums[7]); } set { minimums[7] = value; } }
        public String rateZone9 { get { return (names[8]); } set { names[8] = value; } }
        public Decimal zoneMin9 { get { return (minimums[8]); } set { minimums[8] = value; } }
        public String rateZone10 { get { return (names[9]); } set { names[9] = value; } }
        public Decimal zoneMin10 { get { return (minimums[9]); } set { minimums[9] = value; } }
        public String rateZone11 { get { return (names[10]); } set { names[10] = value; } }
        public Decimal zoneMin11 { get { return (minimums[10]); } set { minimums[10] = value; } }
        public String rateZone12 { get { return (names[11]); } set { names[11] = value; } }
        public Decimal zoneMin12 { get { return (minimums[11]); } set { minimums[11] = value; } }
        #endregion
    }

    /// <summary>
    /// Four integer ids linking an item to a surcharge, with no logic.
    /// </summary>
    public class SurchargeItemInclusion : SyradexBase
    {
        public SurchargeItemInclusion()
        {
        }

        public int pkId { get; set; }
        public int itemId { get; set; }
        public int surchargePkId { get; set; }
        public int surchargeItemId { get; set; }
    }

    /// <summary>
    /// rate and isPercent are required values, while plus, maximum, minimum, driverSplit and
    /// inSchedule are nullable with no defaults supplied.
    /// </summary>
    public class ScheduleSurcharge : SyradexBase
    {
        public ScheduleSurcharge()
        {
        }

        public int pkId { get; set; }
        public bool isPercent { get; set; }
        public decimal? plus { get; set; }
        public decimal rate { get; set; }
        public decimal? maximum { get; set; }
        public decimal? minimum { get; set; }
        public int itemId { get; set; }
        public byte? driverSplit { get; set; }
        public bool ignoreBaseDriverSplit { get; set; }
        public string description { get; set; }
        public bool? inSchedule { get; set; }
    }
}
