/*
 * Search columns for query groups, ALL 0 through IS_ACTIVE 4.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class QueryGroupEnums
    {
        public enum QUERY_GROUP_SEARCH_COLUMN
        {
            ALL,
            ID,
            CHILD_OF,
            DESCRIPTION,
            IS_ACTIVE
        }
    }
}
