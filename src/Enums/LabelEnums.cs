/*
 * Lists the label columns a caller can choose, with ALL first and four audit fields last.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class LabelEnums
    {
        public enum LABEL_COLUMN
        {
            ALL,
            ID,
            DESCRIPTION,
            CREATED_BY,
            CREATED_WHEN,
            UPDATED_BY,
            UPDATED_WHEN
        }
    }
}
