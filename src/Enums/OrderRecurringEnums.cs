/*
 * Lists the two columns for searching recurring-order labels: order id and label id.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class OrderRecurringEnums
    {
        public enum LABEL_SEARCH_COLUMN
        {
            ORDER_RECURRING_ID,
            LABEL_ID
        }
    }
}
