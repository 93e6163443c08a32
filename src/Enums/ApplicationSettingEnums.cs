/*
 * Numbers the application-setting search columns; ALL is 0, so a default-initialized value selects
 * ALL.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class ApplicationSettingEnums
    {
        public enum APPLICATION_SETTING_SEARCH_COLUMN
        {
            ALL = 0,
            ID = 1,
            NAME = 2,
            SECTION = 3,
            KEY = 4,
            VALUE = 5,
            USER = 6
        }
    }
}
