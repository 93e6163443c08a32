/*
 * Defines an address record and its list type. AddressPoint adds customer, contact, comment,
 * coordinate, country, validation and audit fields on top of SyradexAddressBase, and AddressPoints
 * collects them through SyradexList. Unlike most models here, none of AddressPoint's properties
 * carries Metadata or validation attributes.
 */
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class AddressPoints : SyradexList<AddressPoint>
    {
        public AddressPoints() : base() { }
        public AddressPoints(IEnumerable<AddressPoint> addressPoints) : base(addressPoints) { }
    }

    public class AddressPoint : SyradexAddressBase
    {
        /// <summary>
        /// Starts as an empty list, so a new point never has a null labelGuids. The entries are
        /// Guids, the same type as Label.id.
        /// </summary>
        public List<Guid> labelGuids { get; set; } = new List<Guid>();

        public AddressPoint() : base() { }

        public int? pointId { get; set; }

        public string name { get; set; }

        public string address { get; set; }

        public string city { get; set; }

        public string state { get; set; }

        public string phone { get; set; }

        public string originComments { get; set; }

        public string destComments { get; set; }

        public bool splitPoint { get; set; }

        /// <summary>
        /// validated, validatedBy, validatedWhen and validationMethod are separate settable
        /// properties. Nothing here keeps them consistent, so set them together.
        /// </summary>
        public AddressEnums.ADDRESS_VALIDATION validated { get; set; }
        public DateTime? lastUsed { get; set; }

        public string createdBy { get; set; }
        public DateTime? createdWhen { get; set; }

        public string updatedBy { get; set; }
        public DateTime? updatedWhen { get; set; }

        public int custId { get; set; }
        /// <summary>
        /// lat and lon are nullable decimals, so a point can exist without coordinates.
        /// </summary>
        public decimal? lat { get; set; }
        public decimal? lon { get; set; }

        public string barcode { get; set; }

        public AddressEnums.COUNTRY_CODE country { get; set; }

        public string address2 { get; set; }

        public string validatedBy { get; set; }
        public DateTime? validatedWhen { get; set; }
        public AddressEnums.ALLOWED_VALIDATION_METHODS? validationMethod { get; set; }

        public byte[] rowVersion { get; set; }
    }
}
