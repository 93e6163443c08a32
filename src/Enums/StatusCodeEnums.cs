/*
 * Status code scope values: PARCEL 0, ORDER 1, BOTH 2.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class StatusCodeEnums
    {
        public enum STATUS_CODE_TYPE
        {
            PARCEL = 0,
            ORDER = 1,
            BOTH = 2
        }
    }
}
