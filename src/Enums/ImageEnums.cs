/*
 * Lists image search columns, and maps each column except ALL to a lowerCamel property name
 * through a SearchSort attribute.
 */
namespace LordeVan.MiddleTier.Enums
{
    using LordeVan.MiddleTier.Utilities;

    public static class ImageEnums
    {
        public enum IMAGE_SEARCH_COLUMN
        {
            /// <summary>
            /// ALL (0) carries no SearchSort attribute, so it has no property name.
            /// </summary>
            ALL, 
            [SearchSort(propertyName = "id")]
            ID, 
            [SearchSort(propertyName = "description")]
            DESCRIPTION, 
            [SearchSort(propertyName = "createdBy")]
            CREATED_BY, 
            [SearchSort(propertyName = "createdWhen")]
            CREATED_WHEN, 
            [SearchSort(propertyName = "updatedWhen")]
            UPDATED_WHEN, 
            [SearchSort(propertyName = "updatedBy")]
            UPDATED_BY,
        }
    }

}
