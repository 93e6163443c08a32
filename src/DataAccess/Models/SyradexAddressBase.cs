/*
 * Keeps two copies of a postal code in step: zip and plus4 as presented, and dbZip and dbPlus4 as
 * stored. Each setter trims its input and recomputes the opposite pair through AddressUtility,
 * writing the backing fields directly so the setters never call each other. Address models derive
 * from this class, which is abstract with a protected constructor.
 */
using System;
using LordeVan.MiddleTier.Utilities;

namespace LordeVan.MiddleTier.DataAccess.Models
{
    public abstract class SyradexAddressBase : SyradexBase
    {
        private string _zip;
        private string _plus4;
        private string _dbZip;
        private string _dbPlus4;

        [Metadata(isExcluded = true)]
        public string zip
        {
            get
            {
                return _zip;
            }
            set
            {
                // Setting zip then plus4 recomputes twice: the first pass uses whatever _plus4
                // held, and the second overwrites the result using both new parts, so the final db
                // values reflect both.
                _zip = value?.Trim();
                AddressUtility.Zip zip = AddressUtility.UnformatZipFromCanadaIfApplicable(_zip, _plus4);
                _dbZip = zip.zip;
                _dbPlus4 = zip.plus4;
            }
        }

        [Metadata(isExcluded = true)]
        public string plus4
        {
            get
            {
                return _plus4;
            }
            set
            {
                _plus4 = value?.Trim();
                AddressUtility.Zip zip = AddressUtility.UnformatZipFromCanadaIfApplicable(_zip, _plus4);
                _dbZip = zip.zip;
                _dbPlus4 = zip.plus4;
            }
        }

        [Metadata(isExcluded = true)]
        public string dbZip
        {
            get
            {
                return _dbZip;
            }
            set
            {
                // A null value stays null through the ?. trim before it is passed to the
                // formatter.
                _dbZip = value?.Trim();
                AddressUtility.Zip zip = AddressUtility.FormatZipForCanadaIfApplicable(_dbZip, _dbPlus4);
                _zip = zip.zip;
                _plus4 = zip.plus4;
            }
        }

        [Metadata(isExcluded = true)]
        public string dbPlus4
        {
            get
            {
                return _dbPlus4;
            }
            set
            {
                _dbPlus4 = value?.Trim();
                AddressUtility.Zip zip = AddressUtility.FormatZipForCanadaIfApplicable(_dbZip, _dbPlus4);
                _zip = zip.zip;
                _plus4 = zip.plus4;
            }
        }

        protected SyradexAddressBase() { }
    }
}
