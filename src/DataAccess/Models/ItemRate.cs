/*
 * Carries an item rate with its driver split, a comment and an optional item description. The full
 * constructor stores the comment in itemRateComment and defaults ignoreBaseDriverSplit to false.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ItemRate : SyradexBase
    {
        public ItemRate()
        {
        }

        public ItemRate(decimal rate, byte driverSplit, string comment,
            bool ignoreBaseDriverSplit = false, string itemDescription = null)
        {
            this.rate = rate;
            itemRateComment = comment;
            this.driverSplit = driverSplit;
            this.ignoreBaseDriverSplit = ignoreBaseDriverSplit;
            this.itemDescription = itemDescription;
        }

        public decimal rate { get; set; }
        public string itemRateComment { get; set; }
        /// <summary>
        /// driverSplit is a byte, so it only holds whole values from 0 to 255.
        /// </summary>
        public byte driverSplit { get; set; }
        public bool ignoreBaseDriverSplit { get; set; }
        public string itemDescription { get; set; }
    }
}
