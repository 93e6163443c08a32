/*
 * Defines a parcel type record holding an id and description, plus a list type that can start
 * empty or copied from any sequence.
 */
using System.Collections.Generic;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ParcelRequiredTypes : List<ParcelRequiredType>
    {
        public ParcelRequiredTypes()
        {
        }
        public ParcelRequiredTypes(IEnumerable<ParcelRequiredType> parcelRequiredTypes) : base(parcelRequiredTypes)
        {
        }
    }

    public class ParcelRequiredType : SyradexBase
    {
        public ParcelRequiredType()
        {
        }

        public int id { get; set; }
        public string description { get; set; }
    }
}
