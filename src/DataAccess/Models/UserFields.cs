/*
 * UserFields is a SyradexList of UserField entries. Each entry has an id, a field number limited
 * to 0 through 12, a value of at most 65 characters and a row version byte array.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class UserFields : SyradexList<UserField> {

        public UserFields()
        {

        }

        public UserFields(System.Collections.Generic.IEnumerable<UserField> userFields)
            : base(userFields)
        {

        }
    }

    public class UserField : SyradexBase
    {
        public UserField()
        {

        }

        public int id { get; set; }
        /// <summary>
        /// Range and StringLength only take effect when the model is validated with data
        /// annotations. A null field or value passes both checks.
        /// </summary>
        [Range(0, 12)]
        public byte? field { get; set; }
        [StringLength(65)]
        public string value { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
