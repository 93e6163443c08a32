/*
 * Options for editing and cancelling internet orders, each value paired with a Description text.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class InetOrderEnums
    {
        public enum EDIT_ORDER_VALUE
        {
            /// <summary>
            /// USE_GLOBAL_OPTION is pinned at -1, so implicit numbering after it starts at 0: NEVER
            /// 0, UNTIL_DISPATCHED 1, and so on; the default value 0 is NEVER.
            /// </summary>
            [Description("Use Global Option")]
            USE_GLOBAL_OPTION = -1,
            [Description ("Never")]
            NEVER,
            [Description ("Until Dispatched")]
            UNTIL_DISPATCHED,
            [Description("Until Confirmed")]
            UNTIL_CONFIRMED,
            [Description("Until Pickedup")]
            UNTIL_PICKEDUP
        }

        public enum CANCEL_ORDER_OPTION
        {
            [Description("Use Global Option")]
            USE_GLOBAL_OPTION = -1,
            [Description ("Never")]
            NEVER,
            [Description ("Until Dispatched")]
            UNTIL_DISPATCHED
        }
    }
}
