/*
 * Nests an encoding enum in which HEX implicitly takes 2, following ASCII.
 */
namespace LordeVan.MiddleTier.Enums {
    public class EncryptionEnums {
        public enum ENCRYPTION_TYPE {
            ASCII = 1,
            HEX
        }
    }
}
