/*
 * Four small enums numbered implicitly from 0; in MOS_SEARCH_COLUMNS the ALL member comes last
 * with value 2, and MOS_SORT_COLUMNS has no ALL.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class MobileOptionEnums
    {
        public enum MOS_PERMISSIONS
        {
            UNDEFINED,
            CHANGEABLE,
            LOCKED,
            HIDDEN
        }

        public enum MOS_SEARCH_COLUMNS
        {
            OPTION_NAME,
            DESCRIPTION,
            ALL
        }

        public enum MOS_SORT_COLUMNS
        {
            OPTION_NAME,
            DESCRIPTION,
            USERS_ASSIGNED
        }

        public enum OVERRIDE_ACTION
        {
            IGNORE,
            DELETE,
            CREATE,
            UPDATE
        }
    }
}
