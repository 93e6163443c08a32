/*
 * Models a postal address that keeps a display postal code in step with separate database zip and
 * plus-four parts, and reports how far it has been validated. Setting postalCode derives dbZip and
 * dbPlus4 through AddressUtility; setting either database part rebuilds postalCode from both. Each
 * setter writes the backing fields directly, so the setters never call each other. zipType has no
 * setter and is worked out on every read from validationType, geocode and the zip parts.
 */
using LordeVan.MiddleTier.Enums;
using LordeVan.MiddleTier.Utilities.Attributes;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public class ValidatedAddress : SyradexBase
    {
        #region Fields
        private string _postalCode;
        private string _dbZip;
        private string _dbPlus4;
        #endregion

        #region Properties
        public string name { get; set; }
        public string streetAddress1 { get; set; }
        public string streetAddress2 { get; set; }
        public string city { get; set; }
        public string province { get; set; }

        public string postalCode 
        {
            get 
            {
                return this._postalCode;
            }
            set 
            {
                this._postalCode = value;
                // Both database parts are replaced from this one value, so assigning postalCode
                // after dbZip or dbPlus4 discards what they held.
                var formattedZip = Utilities.AddressUtility.UnformatZipFromCanadaIfApplicable(this._postalCode, null);
                this._dbZip = formattedZip.zip;
                this._dbPlus4 = formattedZip.plus4;
            }
        }
        public string dbZip
        {
            get 
            {
                return this._dbZip;
            }
            set 
            {
                this._dbZip = value;
                // postalCode is rebuilt from the new zip and whatever dbPlus4 holds right now.
                // When both parts are assigned one after the other, postalCode reflects both only
                // after the second assignment.
                var formattedZip = Utilities.AddressUtility.FormatZipForCanadaIfApplicable(this._dbZip, this._dbPlus4);
                this._postalCode = formattedZip.zip;
            }
        }
        public string dbPlus4
        {
            get 
            {
                return this._dbPlus4;
            }
            set 
            {
                this._dbPlus4 = value;
                var formattedZip = Utilities.AddressUtility.FormatZipForCanadaIfApplicable(this._dbZip, this._dbPlus4);
                this._postalCode = formattedZip.zip;
            }
        }

        public AddressEnums.COUNTRY_CODE countryCode { get; set; }

        public AddressEnums.ADDRESS_VALIDATION zipType 
        {
            get 
            {
                switch (this.validationType) 
                {
                    case AddressEnums.VALIDATION_TYPE.MANUAL:
                    case AddressEnums.VALIDATION_TYPE.VALIDATED:
                        // A geocode counts only when latitude times longitude is nonzero, so
                        // latitude 0 with longitude 10 falls through to the zip checks. A zip with
                        // a plus-four also gives ZIP_LAT_LON_VALIDATED, a zip alone gives
                        // ZIP_ONLY_VALIDATED, and neither gives OTHER_VALIDATED. The geocode
                        // status is never consulted.
                        if (this.geocode != null && this.geocode.latitude * this.geocode.longitude != 0d)
                            return AddressEnums.ADDRESS_VALIDATION.ZIP_LAT_LON_VALIDATED;
                        else if (!string.IsNullOrEmpty(this.dbZip) && !string.IsNullOrEmpty(this.dbPlus4))
                            return AddressEnums.ADDRESS_VALIDATION.ZIP_LAT_LON_VALIDATED;
                        else if (!string.IsNullOrEmpty(this.dbZip) && string.IsNullOrEmpty(this.dbPlus4))
                            return AddressEnums.ADDRESS_VALIDATION.ZIP_ONLY_VALIDATED;
                        else
                            return AddressEnums.ADDRESS_VALIDATION.OTHER_VALIDATED;
                    // Every validationType other than MANUAL and VALIDATED reports NOT_VALIDATED,
                    // whatever the zip or geocode holds.
                    default:
                        return AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED;
                }
            }
        }
        public AddressEnums.VALIDATION_TYPE validationType { get; set; }
        
        public Geocode geocode { get; set; }
        
        #endregion

        #region Constructors
        public ValidatedAddress()
        {
        }

        public ValidatedAddress(string addr1, string addr2, string city, string province, string postalCode, AddressEnums.COUNTRY_CODE countryCode)
            : this(addr1, addr2, city, province, postalCode, countryCode, null)
        {
        }

        public ValidatedAddress(string addr1, string addr2, string city, string province, string postalCode, AddressEnums.COUNTRY_CODE countryCode, Geocode geocode)
        {
            this.streetAddress1 = addr1;
            this.streetAddress2 = addr2;
            this.city = city;
            this.province = province;
            // Assigned through the property, so dbZip and dbPlus4 are derived here. Neither
            // constructor sets name, so it stays null.
            this.postalCode = postalCode;
            this.countryCode = countryCode;
            this.geocode = geocode;
        }
        #endregion

        #region Classes
        public class Geocode : SyradexBase
        {
            public Geocode() : base() { }

            public double latitude { get; set; }
            public double longitude { get; set; }
            public GeocodeEnums.GEOCODE_STATUS status { get; set; }
        }
        #endregion
    }

}
