namespace LordeVan.MiddleTier.Enums
{
    public static class ItemEnums
    {
        /// <summary>
        /// Items that describe a general capability rather than one a driver must hold
        /// (ids follow the standard order items of OrderEnums.STANDARD_ORDER_ITEM)
        /// </summary>
        public enum GENERAL_CAPABILITIES
        {
            /// <summary>
            /// Numbering starts at 5, right after WEIGHT at 4, the highest STANDARD_ORDER_ITEM
            /// value; the rest run 6 to 10.
            /// </summary>
            TRACTOR_TRAILER = 5,
            DOOR_TO_DOOR,
            REFRIGERATED,
            HEADS_UP,
            AIR_RIDE,
            CLOSE_UP
        }
    }
}
