/*
 * Lists the dates a settlement can be based on, numbered 0 to 2.
 */
namespace LordeVan.MiddleTier.Enums
{
    public static class SettlementEnums
    {

        public enum SETTLEMENT_DATE_BASIS
        {
            DUE_BY = 0,
            ACTUAL_DELIVERY = 1,
            READY_TIME_FROM = 2
        }
    }
}
