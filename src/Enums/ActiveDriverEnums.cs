/*
 * Two status enums whose members each carry a System.ComponentModel Description with readable
 * text.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class ActiveDriverEnums
    {
        public enum OPTIMIZATION_STATUS
        {
            [Description("No Optimization")]
            NO_OPTIMIZATION = 0,
            [Description("Success")]
            SUCCESS = 1,
            [Description("Warn")]
            WARN = 2,
            [Description("Error")]
            ERROR = 3
        }

        /// <summary>
        /// Numbering starts at 1, so default(DRIVER_STATUS) is 0 and matches no named member, while
        /// OPTIMIZATION_STATUS names its 0 as NO_OPTIMIZATION.
        /// </summary>
        public enum DRIVER_STATUS
        {
            [Description("Late")]
            LATE = 1,
            [Description("Probably Late")]
            PROBABLY_LATE = 2,
            [Description("On Time")]
            ON_TIME = 3
        }
    }
}
