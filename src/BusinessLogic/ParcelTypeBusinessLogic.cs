/*
 * Passes parcel type and parcel type translation requests straight to ParcelTypeRepository, with
 * one extra step: GetParcelTypesWithTranslations loads every translation once and gives each
 * parcel type the translations with the same ParcelTypeID. The try blocks rethrow with a bare
 * throw, so exceptions reach callers with their stack trace unchanged. The two Submit methods have
 * no try, and their exceptions reach callers the same way.
 */
using LordeVan.MiddleTier.DataAccess;
using LordeVan.MiddleTier.DataAccess.DataTransferObjects.XDispatch;
using System.Collections.Generic;
using System.Linq;

namespace LordeVan.MiddleTier.BusinessLogic
{
    public static class ParcelTypeBusinessLogic
    {
        /// <summary>
        /// This gets a list of ParcelTypes for the customer defined by the database.
        /// </summary>
        /// <returns></returns>
        public static List<ParcelTypeDTO> GetParcelTypes()
        {
            try
            {
                var parcelTypes = ParcelTypeRepository.GetParcelTypes();
                return parcelTypes;
            }
            catch { throw; }
        }

        /// <summary>
        /// This gets a list of ParcelTypes and their translations for the customer defined by the database.
        /// </summary>
        /// <returns></returns>
        public static List<ParcelTypeDTO> GetParcelTypesWithTranslations()
        {
            try
            {
                var parcelTypes = ParcelTypeRepository.GetParcelTypes();
                // All translations come back in one call, so the matching below happens in memory
                // instead of in one query per parcel type.
                var translations = ParcelTypeRepository.GetAllParcelTypeTranslations();
                foreach (var pt in parcelTypes)
                {
                    // Each parcel type scans the whole translation list, so the work grows with
                    // types times translations; for example, 10 types and 200 translations make
                    // 2,000 comparisons.
                    var filtered = (from t in translations
                                    where t.ParcelTypeID == pt.ParcelTypeID
                                    select t);
                    // A type with no matching translation gets an empty list, not null.
                    pt.Translations = filtered.ToList();
                }
                // The list returned is the same one the repository gave, with its items changed in
                // place.
                return parcelTypes;
            }
            catch { throw; }
        }

        public static List<ParcelTypeTranslationDTO> GetParcelTypeTranslations(byte? parcelTypeId, string translation, int? custId)
        {
            try
            {
                var translations = ParcelTypeRepository.GetParcelTypeTranslations(parcelTypeId);
                return translations;
            }
            catch { throw; }
        }

        public static bool DeleteParcelType(int parcelTypeID)
        {
            try
            {
                return ParcelTypeRepository.DeleteParcelType(parcelTypeID);
            }
            catch { throw; }
        }

        public static bool AddOrRemoveParcelTypesOnAllCustomers(List<int> parcelTypeIDs, bool add)
        {
            try
            {
                return ParcelTypeRepository.AddOrRemoveParcelTypesOnAllCustomers(parcelTypeIDs, add);
            }
            catch { throw; }
        }

        /// <summary>
        /// This submits a bunch of parcel type changes
        /// </summary>
        /// <returns></returns>
        public static bool SubmitParcelTypeChanges(List<ParcelTypeDTO> inserted, List<ParcelTypeDTO> updated, List<ParcelTypeDTO> deleted)
        {
            // With no try here, repository exceptions propagate just as they do through the
            // rethrowing wrappers above.
            return ParcelTypeRepository.SubmitParcelTypeChanges(inserted, updated, deleted);
        }

        /// <summary>
        /// This submits a bunch of parcel type translation changes
        /// </summary>
        /// <returns></returns>
        public static bool SubmitParcelTypeTranslationsChanges(List<ParcelTypeTranslationDTO> inserted, List<ParcelTypeTranslationDTO> updated, List<ParcelTypeTranslationDTO> deleted)
        {
            return ParcelTypeRepository.SubmitParcelTypeTranslationsChanges(inserted, updated, deleted);
        }
    }
}
