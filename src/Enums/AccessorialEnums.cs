namespace LordeVan.MiddleTier.Enums
{
    /// <summary>
    /// Holds USER_ENTRY_TYPE, numbered by position: NONE 0, CHECKBOX 1, QUANTITY 2.
    /// </summary>
    public static class AccessorialEnums
    {
        public enum USER_ENTRY_TYPE
        {
            NONE,
            CHECKBOX,
            QUANTITY
        }
    }
}
