/*
 * One nested enum of three version states, NO_LOCAL_VERSION 0 to UP_TO_DATE 2, each with a
 * Description label.
 */
using System;
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class AdvancedFindEnums
    {
        public enum VERSION_STATUS
        {
            [Description("No Local Version")]
            NO_LOCAL_VERSION,
            [Description("Update Available")]
            UPDATE_AVAILABLE,
            [Description("Up To Date")]
            UP_TO_DATE
        }
    }
}
