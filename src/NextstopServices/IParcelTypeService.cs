using LordeVan.MiddleTier.DataAccess.Models;
using System.Collections.Generic;

namespace LordeVan.MiddleTier.NextstopServices
{
    /// <summary>
    /// Parcel type ids are bytes, so they range from 0 to 255. A constant such as Get(5, user)
    /// converts implicitly, but an int variable needs an explicit cast to reach Get(byte, User) or
    /// Remove(byte, User). includeAllTypes defaults to false on both collection reads.
    /// </summary>
    public interface IParcelTypeService
    {
        // PARCEL TYPE METHODS
        /// <summary>
        /// Returns a collection of ParcelType records that are currently available for use in the system,
        /// as determined by the user specific parcel type 
        /// </summary>
        /// <param name="user">requesting user</param>
        /// <returns>collection of parcel types</returns>
        ParcelTypes GetAllAvailableParcelTypes(User user, bool includeAllTypes = false);

        /// <summary>
        /// Returns a single ParcelType record corresponding to the input id
        /// </summary>
        /// <param name="id">database id</param>
        /// <param name="user">requesting user</param>
        /// <returns>ParcelType object</returns>
        ParcelType Get(byte id, User user);

        /// <summary>
        /// Returns a list of ParcelType records corresponding to the input ids
        /// </summary>
        /// <param name="ids">list of database ids</param>
        /// <param name="user">user</param>
        /// <returns>ParcelTypes object</returns>
        ParcelTypes Get(List<byte> ids, User user, bool includeAllTypes = false);

        /// <summary>
        /// Creates a parcel type
        /// </summary>
        /// <param name="parcelType">model object with creation parameters</param>
        /// <param name="user">user</param>
        /// <returns>database id of created parcel type</returns>
        byte Create(ParcelType parcelType, User user);

        /// <summary>
        /// Updates an exising parcel type
        /// </summary>
        /// <param name="parcelType">object with information to update</param>
        /// <param name="user">user</param>
        /// <param name="skipRowVersionCheck">set to true to skip row version check</param>
        void Edit(ParcelType parcelType, User user, bool skipRowVersionCheck = false);

        /// <summary>
        /// Remove an existing parcel type
        /// </summary>
        /// <param name="id">id of parcel type to remove</param>
        /// <param name="user">user</param>
        int Remove(byte id, User user);

        /// <summary>
        /// List form of Remove(byte, User).
        /// </summary>
        int Remove(List<byte> ids, User user);

        // CUSTOMER PARCEL TYPE METHODS
        /// <summary>
        /// Returns list of parcel types for a customer based upon the overrides table setting.
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns>collection of ParcelTypesEntity </returns>
        ParcelTypes GetCustomerParcelTypes(int customerId);

        /// <summary>
        /// Returns list of parcel types for a customer based upon the overrides table setting.
        /// Version 2
        /// </summary>
        /// <param name="customerId">Customer Id</param>
        /// <returns>collection of available customer parcel type ids </returns>
        ParcelTypes GetCustomerParcelTypesV0(int customerId);

        /// <summary>
        /// Returns a bool result for one customer and one parcel type pair.
        /// </summary>
        bool DisallowParcelTypeForCustomer(int custId, byte parcelTypeId, User user);

        /// <summary>
        /// Mirror of DisallowParcelTypeForCustomer, with the same arguments and bool result.
        /// </summary>
        bool AllowParcelTypeForCustomer(int custId, byte parcelTypeId, User user);

        /// <summary>
        /// allowAll selects between allowing and disallowing every parcel type for the customer at
        /// once. This method returns nothing.
        /// </summary>
        void ToggleAllParcelTypesForCustomer(int custId, bool allowAll, User user);

        /// <summary>
        /// Returns the disallowed ids as strings, not bytes. Callers comparing them with byte ids
        /// must convert first.
        /// </summary>
        string[] GetDisallowedParcelTypeIdsForCustomer(int custId, User user);

        /// <summary>
        /// Takes the parcel type id as an int rather than a byte. It also takes no User or customer
        /// id, unlike the per-customer methods above.
        /// </summary>
        void SetParcelTypeForAllCustomers(int parcelTypeId, bool onOffFlag);

        /// <summary>
        /// Spelled DelUpSert, while other services spell it DelUpsert. Because names are
        /// case-sensitive, implementations must use this exact spelling. The parcel type id is
        /// passed separately from the translations.
        /// </summary>
        void DelUpSert(ParcelTypeTranslations translations, byte parcelTypeId, User user);

        // UTILITY METHODS

        /// <summary>
        /// Return a collection of parcel type translations based on a collection of parcel type ids
        /// NOTE - for some reason this doesn't check for permission, so right now its only 
        /// being called internally from the next services domain
        /// </summary>
        /// <param name="ids">list of ids</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel type translations</returns>
        ParcelTypeTranslations GetParcelTypeTranslationsByParcelTypeIds(List<byte> ids, User user);

        /// <summary>
        /// Return the translations for a specific parcel type id
        /// </summary>
        /// <param name="id">id to retreive translations for</param>
        /// <param name="user">requesting user</param>
        /// <returns>parcel type translations</returns>
        ParcelTypeTranslations GetParcelTypeTranslationsByParcelTypeId(byte id, User user);

        /// <summary>
        /// Returns an int translation id. Translation ids are ints even though parcel type ids are
        /// bytes.
        /// </summary>
        int CreateParcelTypeTranslation(ParcelTypeTranslation ptTranslation, User user);
        /// <summary>
        /// Takes the int id of the translation itself, not a byte parcel type id.
        /// </summary>
        int RemoveParcelTypeTranslation(int id, User user);
        /// <summary>
        /// Returns a nullable int, in the same shape as IOrderTypeTranslationService.Exists.
        /// </summary>
        int? ParcelTypeTranslationExists(ParcelTypeTranslation ptTranslation, User user);
    }
}
