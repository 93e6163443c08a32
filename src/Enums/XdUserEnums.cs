/*
 * Lists the columns an xd user search can target, with ALL as 0 and the rest numbered 1 to 8. No
 * member has a SearchSort attribute.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class XdUserEnums
    {
        public enum XD_USER_SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            SHOW_TIP_OF_DAY = 2,
            PARENT_ID = 3,
            LAST_LOGIN_ATTEMPT = 4,
            CREATED_BY = 5,
            CREATED_WHEN = 6,
            UPDATED_BY = 7,
            UPDATED_WHEN = 8
        }


    }
}
