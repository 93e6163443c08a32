/*
 * A Holiday records a date, whether business is open that day, a name and an optional surcharge
 * factor, along with audit fields. Holidays is a plain list of them.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class Holidays : List<Holiday>
    {
        public Holidays() : base()
        {
        }

        public Holidays(IEnumerable<Holiday> holidays) : base(holidays)
        {
        }

        /// <summary>
        /// Adds each argument in turn; passing a null array makes the foreach throw
        /// NullReferenceException.
        /// </summary>
        public Holidays(params Holiday[] holidays)
        {
            foreach (var holiday in holidays)
                this.Add(holiday);
        }
    }


    public class Holiday : SyradexBase
    {

        public Holiday()
        {
        }
        /// <summary>
        /// Leaves name null, which the Required annotation on name rejects if the instance is
        /// validated.
        /// </summary>
        public Holiday(DateTime date, RatingEnums.OPEN_TYPE openForBusiness)
        {
            this.date = date;
            this.openForBusiness = openForBusiness;
        }

        public int id { get; set; }
        public DateTime date { get; set; }

        [Enum]
        public RatingEnums.OPEN_TYPE openForBusiness { get; set; }

        /// <summary>
        /// Validation requires a name of at most 50 characters.
        /// </summary>
        [StringLength(50), Required]
        public string name { get; set; }
        public decimal? surchargeFactor { get; set; }
        [StringLength(50)]
        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }
        [StringLength(50)]
        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }
        public byte[] rowVersion { get; set; }
    }
}
