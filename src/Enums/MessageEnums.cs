/*
 * Three broadcast message types with implicit values 0 to 2.
 */
namespace LordeVan.MiddleTier.Enums
{
    public class MessageEnums
    {
        public enum BROADCAST_MESSAGE_TYPE
        {
            XDISPATCH,
            XINTERNET,
            RAPIDSHIP
        }
    }
}
