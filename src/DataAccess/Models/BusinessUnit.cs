/*
 * Holds a business unit's description, its glPrefix, glSuffix, glClassPrefix and glClassSuffix
 * strings, its arAccount and its audit stamps. BusinessUnits is a plain List<BusinessUnit> rather
 * than a SyradexList.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class BusinessUnits : List<BusinessUnit>
    {
        public BusinessUnits() : base() { }
        public BusinessUnits(IEnumerable<BusinessUnit> units) : base(units) { }
    }

    public class BusinessUnit : SyradexBase
    {
        public BusinessUnit() : base() { }

        /// <summary>
        /// No property carries validation attributes, so string lengths and required fields are not
        /// checked at this level.
        /// </summary>
        public int id { get; set; }
        public string description { get; set; }
        public string glPrefix { get; set; }

        public string glSuffix { get; set; }

        
        public string arAccount { get; set; }

        
        public string glClassPrefix { get; set; }

       
        public string glClassSuffix { get; set; }

        public string createdBy { get; set; }

        public DateTime? createdWhen { get; set; }

        public string updatedBy { get; set; }

        public DateTime? updatedWhen { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
