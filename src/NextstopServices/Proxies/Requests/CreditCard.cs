using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using LordeVan.Utilities.General.Exceptions;
using LordeVan.MiddleTier.DataAccess.Models;
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.NextstopServices.Proxies.Requests
{
    /// <summary>
    /// The credit card details
    /// </summary>
    public class CreditCard : SyradexBase
    {
        // Private constants
        private static int curYear = DateTime.Now.Year;
        /// <summary>
        /// Both bounds are computed once when the type is initialized, so the allowed range is the
        /// same for every card validated in that process. If initialized in year Y, years Y through
        /// Y+20 are accepted.
        /// </summary>
        private static int maxExpYear = DateTime.Now.Year + 20;
        /// <summary>
        /// The description carries only the name and last four digits, and it is the text embedded
        /// in the proxy's error messages.
        /// </summary>
        private const string CARD_DESCRIPTION_FMT = "Name: '{0}' LastFour: '{1}'";

        // Constants
        public const string EXPIRATION_YEAR_ERR = "The credit card expiration year '{0}' is outside the allowed range of [{1} - {2}]";

        /// <summary>
        /// The name that the card is registered to
        /// </summary>
        [DataMember]
        [Description("The name on the credit card")]
        public string name { get; set; }

        /// <summary>
        /// The credit card number associated with the card
        /// </summary>
        [DataMember]
        [Description("The credit card number")]
        public string number { get; set; }

        /// <summary>
        /// The expiration month of the card (as a month number)
        /// </summary>
        [DataMember]
        [Description("The month that the card expires")]
        [Enum]
        public TopLevelEnums.MONTH expMonth { get; set; }

        /// <summary>
        /// The expiration year of the card (as a four-digit number)
        /// </summary>
        [DataMember]
        [Description("The four digit year that the card expires")]
        public int expYear { get; set; }

        /// <summary>
        /// The last digits of the card
        /// </summary>
        public string lastFour => this.number?.Length > 4 ? this.number.Substring(this.number.Length - 4) : this.number;

        /// <summary>
        /// The credit card type
        /// </summary>
        public int ccType { get; private set; }

        /// <summary>
        /// The expiration date of the card (as a string)
        /// </summary>
        public string expStr => new DateTime(expYear, (int) expMonth, 1).ToString("MMyy");

        /// <summary>
        /// The security code for the credit card
        /// </summary>
        [DataMember]
        [Description("The security code for the credit card")]
        public string securityCode { get; set; }

        /// <summary>
        /// The billing address for the card
        /// </summary>
        [DataMember]
        [Description("The billing address for the credit card")]
        public string address { get; set; }

        /// <summary>
        /// The zip code for the card
        /// </summary>
        [DataMember]
        [Description("The zip code for the credit card")]
        public string zip { get; set; }

        /// <summary>
        /// Validates the data of the credit card instance
        /// </summary>
        public void Validate()
        {
            // Numeric checks run first, so a bad number or security code is reported before
            // missing name, address or zip.
            ValidationUtility.ValidateIsNumeric(this.number, "credit card number");
            ValidationUtility.ValidateIsNumeric(this.securityCode, "credit card security code");
            ValidationUtility.ValidateIsPopulated(this.name, "credit card name", null);
            ValidationUtility.ValidateIsPopulated(this.address, "credit card address", null);
            ValidationUtility.ValidateIsPopulated(this.zip, "credit card zip", null);
            ValidationUtility.ValidateEnumExists(this.expMonth, "month");

            // Check valid expiration year
            if (this.expYear < curYear || this.expYear > maxExpYear)
            {
                // The year is checked against the bounds alone. A card in the current year whose
                // month has already passed still validates.
                throw new DataValidationException(string.Format(EXPIRATION_YEAR_ERR, this.expYear, curYear, maxExpYear));
            }
        }

        /// <summary>
        /// Returns a string rendition of the object
        /// </summary>
        /// <returns>A string rendition of the object</returns>
        public override string ToString()
        {
            return string.Format(CARD_DESCRIPTION_FMT, this.name, this.lastFour);
        }
    }
}
