/*
 * Defines the data layer's address models. Address holds a full address point with contact,
 * coordinate, validation and country data. SimplifiedAddress copies only the name, street, city,
 * state, zip and plus4 fields from an Address. UnvalidatedAddress holds raw address parts and
 * passes them to a new ValidatedAddress through toValidatedAddress. Address's constructor sets
 * most strings to empty, sets id and coordinates to null, and defaults validation to NOT_VALIDATED
 * and country to US. phoneAsList splits the single phone string into trimmed entries.
 */
namespace LordeVan.MiddleTier.DataAccess.Models
{
    using System.Collections.Generic;
    using Enums;
    using Utilities;

    public class Addresses : List<Address>
    {
        public Addresses() : base() { }

        public Addresses(IEnumerable<Address> addresses) : base(addresses) { }
    }

    public class Address : SyradexAddressBase
    {
        /// <summary>
        /// Most strings start empty rather than null, so they can be read without null checks.
        /// phone2, fax, contact, email, barcode and rowVersion are not set here and stay null. zip
        /// and plus4 are inherited from SyradexAddressBase.
        /// </summary>
        public Address() : base()
        {
            this.id = null;
            this.name = string.Empty;
            this.address1 = string.Empty;
            this.address2 = string.Empty;
            this.city = string.Empty;
            this.state = string.Empty;
            this.zip = string.Empty;
            this.plus4 = string.Empty;
            this.validated = AddressEnums.ADDRESS_VALIDATION.NOT_VALIDATED;
            this.userId = string.Empty;
            this.originComments = string.Empty;
            this.destComments = string.Empty;
            this.lat = null;
            this.lon = null;
            this.phone = string.Empty;
            this.addressBookGroup = string.Empty;
            this.nonUsAddress = 0;
            modifiable = true;
            this.country = AddressEnums.COUNTRY_CODE.US;
        }

        /// <summary>tblInetAddressPoints => PointID</summary>        
        [Metadata(columnName = "PointID", tableName = "tblInetAddressPoints")]
        public int? id { get; set; }
        
        /// <summary>tblInetAddressPoints => Name</summary>
        public string name { get; set; }

        /// <summary>tblInetAddressPoints => Address</summary> 
        [Metadata(columnName = "Address")]
        public string address1 { get; set; }

        /// <summary>tblInetAddressPoints => Address2</summary>
        public string address2 { get; set; }

        /// <summary>tblInetAddressPoints => City</summary>
        public string city { get; set; }

        /// <summary>tblInetAddressPoints => ST</summary>
        public string state { get; set; }

        [Metadata(enumType = typeof(AddressEnums.ADDRESS_VALIDATION))]
        public AddressEnums.ADDRESS_VALIDATION validated { get; set; }

        /// <summary>tblInetAddressPoints => UserId</summary>
        [Metadata(isExcluded = true)]
        public string userId { get; set; }

        /// <summary>tblInetAddressPoints => OriginComments</summary>
        public string originComments { get; set; }

        /// <summary>tblInetAddressPoints => DestComments</summary>
        public string destComments { get; set; }

        /// <summary>tblInetAddressPoints => Lat</summary>
        public decimal? lat { get; set; }

        /// <summary>tblInetAddressPoints => Lon</summary>
        public decimal? lon { get; set; }

        /// <summary>tblInetAddressPoints => Phone</summary>
        public string phone { get; set; }

        /// <summary>tblInetAddressPoints => Phone</summary>
        [Metadata(isExcluded = true)]
        public string[] phoneAsList
        {
            get
            {
                // Null, not an empty array, comes back when phone is null or empty, so callers
                // must check for null.
                string[] retVal = null;

                if (phone != null && phone != string.Empty)
                {
                    // Commas and semicolons both separate entries: "111, 222;333" gives three
                    // entries. A trailing separator, as in "111;", leaves an extra empty entry
                    // because empty segments are kept.
                    retVal = phone.Split(new char[] { ',', ';' });

                    for (int ii = 0; ii < retVal.Length; ii++)
                    {
                        // Trimming runs on each entry, so a phone of only spaces gives a
                        // one-element array holding an empty string rather than null.
                        retVal[ii] = retVal[ii].Trim();
                    }
                }
                return retVal;
            }
        }

        /// <summary>tblInetAddressPoints => Phone2</summary>
        [Metadata(isExcluded = true)]
        public string phone2 { get; set; }

        /// <summary>tblInetAddressPoints => Fax</summary>
        [Metadata(isExcluded = true)]
        public string fax { get; set; }

        /// <summary>tblInetAddressPoints => Contact</summary>
        [Metadata(isExcluded = true)]
        public string contact { get; set; }  // tblInetAddressPoints.Contact

        /// <summary>tblInetAddressPoints => Email</summary>
        [Metadata(isExcluded = true)]
        public string email { get; set; }

        /// <summary>tblInetAddressPoints => AddressBookGroup</summary>
        [Metadata(isExcluded = true)]
        public string addressBookGroup { get; set; }

        /// <summary>tblInetAddressPoints => NonUSAddress</summary>
        public int nonUsAddress { get; set; }

        /// <summary>tblInetAddressPoints => Modifiable</summary>
        [Metadata(isExcluded = true)]
        public bool modifiable { get; set; }

        /// <summary>tblInetAddressPoints => Barcode</summary>
        public string barcode { get; set; }

        /// <summary>tblInetAddressPoints => CountryCode</summary>
        [Metadata(isExcluded = true)]
        public AddressEnums.COUNTRY_CODE country { get; set; } // tblInetAddressPoints.CountryCode

        /// <summary>tblInetAddressPoints => RowVersion</summary>
        public byte[] rowVersion { get; set; }

        /// <summary>returns address1 if name is null or empty</summary>
        [Metadata(isExcluded = true)]
        public string GetAddress1AsNameIfNullOrEmpty()
        {
            // A name of only spaces counts as present and is returned as is. When both name and
            // address1 are empty, the empty address1 is what comes back.
            return string.IsNullOrEmpty(this.name) ? this.address1 : this.name;
        }
    }
    

    public class SimplifiedAddress : SyradexAddressBase
    {
        public SimplifiedAddress() : base() { }

        /// <summary>
        /// A null address leaves every field null. Otherwise name, both street lines, city, state,
        /// zip and plus4 are copied, while id, phone, coordinates, validation state, country and
        /// the rest are not carried over.
        /// </summary>
        public SimplifiedAddress(Address address) : base()
        {
            if (address != null)
            {
                name = address.name;
                address1 = address.address1;
                address2 = address.address2;
                city = address.city;
                state = address.state;
                zip = address.zip;
                plus4 = address.plus4;
            }
        }

        public string name { get; set; }

        public string address1 { get; set; }

        public string address2 { get; set; }

        public string city { get; set; }

        public string state { get; set; }
    }

    public class UnvalidatedAddress : SyradexBase
    {
        public UnvalidatedAddress() : base() { }

        public string name { get; set; }

        public string streetAddress1 { get; set; }

        public string streetAddress2 { get; set; }

        public string city { get; set; }

        public string province { get; set; }

        public string postalCode { get; set; }

        public string plus4 { get; set; }

        public AddressEnums.COUNTRY_CODE countryCode { get; set; }

        public string completeAddress { get; set; }

        /// <summary>
        /// Street lines, city, province, postal code and country are passed by position; name,
        /// plus4 and completeAddress are not passed on.
        /// </summary>
        public ValidatedAddress toValidatedAddress() =>
            new ValidatedAddress(streetAddress1, streetAddress2, city, province, postalCode,
                countryCode);

        /// <summary>
        /// Fields are joined with single spaces, and null ones print as empty. An empty name and
        /// streetAddress2 therefore give a leading space and a double space after streetAddress1.
        /// countryCode prints as its enum member name.
        /// </summary>
        public override string ToString() =>
            $"{name} {streetAddress1} {streetAddress2} {city} {province} {postalCode} {plus4} {countryCode}";
    }
}
