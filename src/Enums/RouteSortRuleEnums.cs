/*
 * Lists the columns a route sort rule search or sort can name. Each member except ALL has a
 * SearchSort attribute giving the property name it maps to.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class RouteSortRuleEnums
    {
        public enum ROUTE_SORT_RULE_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL has no SearchSort attribute, so it maps to no single property name.
            /// </summary>
            ALL = 0,

            [Utilities.SearchSort(propertyName = "id")]
            ID = 1,

            [Utilities.SearchSort(propertyName = "description")]
            DESCRIPTION = 2,

            [Utilities.SearchSort(propertyName = "createdBy")]
            CREATED_BY = 3,

            [Utilities.SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN = 4,

            [Utilities.SearchSort(propertyName = "updatedBy")]
            UPDATED_BY = 5,

            [Utilities.SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN = 6
        }
    }
}
