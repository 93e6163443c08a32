/*
 * Permission actions numbered 0 to 3, each with a lowercase Description text.
 */
using System.ComponentModel;

namespace LordeVan.MiddleTier.Enums
{
    public class PermissionEnums
    {
        //0=create 1=read 2=update 3=delete
        public enum PERMISSION_ACTION
        {
            [Description ("create")]
            CREATE,
            [Description("read")]
            READ,
            [Description("update")]
            UPDATE,
            [Description("delete")]
            DELETE
        }
    }
}
