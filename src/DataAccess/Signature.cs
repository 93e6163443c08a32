/*
 * Declares an empty data-contract class with only a parameterless constructor.
 */
using System.Runtime.Serialization;

namespace LordeVan.MiddleTier.DataAccess
{
    [DataContract]
    public class Signature
    {
        public Signature()
        {
        }
    }
}
