/*
 * Pairs an address validation type with the list of ValidatedAddress results it produced.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsValidator;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ValidatedAddressResult : SyradexBase
    {
        public AddressEnums.VALIDATION_TYPE validationType {get; set;}
        public List<ValidatedAddress> validationResults { get; set; }

        public ValidatedAddressResult() { }
        public ValidatedAddressResult(AddressEnums.VALIDATION_TYPE type, List<ValidatedAddress> results)
        {
            this.validationType = type;
            this.validationResults = results;
            // Stamps the same type onto each result, so every item matches the wrapper; the items
            // are changed in place, and a null list is kept and skipped. The parameterless
            // constructor does no stamping.
            this.validationResults?.ForEach(x => x.validationType = type);
        }
    }
}
