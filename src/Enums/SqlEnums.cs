/*
 * Sort directions in which DESCENDING (-1) is the negation of ASCENDING (1).
 */
namespace LordeVan.MiddleTier.Enums
{
    public class SqlEnums
    {
        public enum SORT_ORDER
        {
            ASCENDING = 1,
            DESCENDING = -1
        }
    }
}
